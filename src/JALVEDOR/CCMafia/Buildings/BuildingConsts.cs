/*
 * Shared building constants: grid size, row and column deltas, the border used in placement
 * checks, and selection offset and animation values.
 */
namespace JALVEDOR.CCMafia.Buildings
{
	public class BuildingConsts
	{
        public BuildingConsts()
        {

        }

        public const int ROWS_COUNT = 84;
        public const int COLUMNS_COUNT = 84;

		public const float DELTA_ROW = 0.5f;
        public const float DELTA_COLUMN = 0.5f;

		/// <summary>
		/// Passed as the border width to the grid placement and bounds checks in
		/// BuildingGhostEntity.
		/// </summary>
		public const int NO_BUILD_BORDER = 2;

		/// =============== Other Constants =============== ///
         
		public const float YOFFSET_ON_SELECT = 0.5f;

		public const float SELECT_ANIM_DURATION = 0.15f;
		public const float SELECT_SCALE_MAX = 1.3f;



	}
}
