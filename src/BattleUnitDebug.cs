/*
 * Unity component whose only job is to hold a reference to a battle mobile unit on its game
 * object.
 */
using JALVEDOR.CCMafia.Battle;
using JALVEDOR.CCMafia.Data;
using UnityEngine;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.DC;

public class BattleUnitDebug : MonoBehaviour
{
    public AbstractBattleMobileUnit BattleUnit
    {
        get;
        set;
    }
}
