/*
 * Event data that carries the selectable building entity to handlers of a building selection
 * event.
 */
using System;

namespace JALVEDOR.CCMafia.Buildings
{
	public class BuildingSelectionEventArgs : EventArgs
	{

		internal BuildingSelectionEventArgs (ISelectableBuildingEntity bEntity)
		{
			Entity = bEntity;
		}

		public ISelectableBuildingEntity Entity { get; private set; }
	}
}
