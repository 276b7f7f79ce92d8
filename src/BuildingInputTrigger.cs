/*
 * Names the building events, from selection to destruction, that act as input triggers.
 */
using System.Runtime.CompilerServices;

public enum BuildingInputTrigger
{
	OnSelect,
	OnPlace,
	OnUpgrade,
	OnValidMove,
	OnInvalidMove,
	OnDamage,
	OnDestroy,
	OnAttackEnemy,
	OnStartUpgrading
}
