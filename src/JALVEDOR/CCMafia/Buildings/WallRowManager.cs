/*
 * Extends the wall manager so a straight run of adjacent player walls can be selected, rotated and
 * upgraded as one WallRowEntity, and shows or hides wall connector pieces to match the selection.
 * Init subscribes to notification-center commands, to the server's upgrade response and to the
 * building manager's selection events, and Dispose removes the same set. Selection events store
 * the current entity in selectedEntity. The select-row command acts only when that entity is a
 * single player wall: it collects the wall's row into the shared wallRowInfo and then selects the
 * reused wallRowEntity, which later mesh updates and the upgrade request read.
 */
namespace JALVEDOR.CCMafia.Buildings
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	using DC;
	using JALVEDOR.CCMafia.Data;
	using JALVEDOR.CCMafia.Network;
	using JALVEDOR.Network;
	using JALVEDOR.Log;
	using JALVEDOR.UI;

	using JALVEDOR.NC;
	using JALVEDOR.NC.Manager;

public class WallRowManager : WallManager
{
	#region nested classes
	/// <summary>
	/// Result of one row search: the axis the row runs along, and its walls ordered west to east or
	/// north to south; rowDirection is Invalid when the wall had no neighbour on either axis.
	/// </summary>
	private class WallRowInfo
	{
		public Wall.RowDirection rowDirection;
		public List<PlayerBuildingEntity> rowEntities = new List<PlayerBuildingEntity>();
		
		public WallRowInfo()
		{
		}
		/// <summary>
		/// Returns to the empty state so a new search never mixes in walls from the previous row.
		/// </summary>
		public void Reset()
		{
			rowDirection = Wall.RowDirection.Invalid;
			rowEntities.Clear();
		}
	}
	#endregion
	#region fields

	private string COMPONENT_NAME = "WallRowManager";

	private EditableBuildingManager buildingManager;
	/// <summary>
	/// Whatever the building manager last reported as selected, or null after deselection; compared
	/// by reference with wallRowEntity to tell a whole-row selection from a single wall.
	/// </summary>
	private ISelectableBuildingEntity selectedEntity;
	/// <summary>
	/// One instance reused for every row selection; OnSelectWallRow re-initializes it with the
	/// current row before selecting it.
	/// </summary>
	private WallRowEntity wallRowEntity;
	/// <summary>
	/// Filled by the row search and then read by the selection, deselection and model-change
	/// updates, so it always describes the most recently collected row.
	/// </summary>
	private WallRowInfo wallRowInfo;
	
	#endregion

	public WallRowManager(EditableBuildingManager pBuildingManager) : base(pBuildingManager)
	{
		this.buildingManager = pBuildingManager;
		wallRowEntity = new WallRowEntity();
		selectedEntity = null;
		wallRowInfo = new WallRowInfo();

		Logger = new DummyLogger(0u, COMPONENT_NAME, 1);
	}
	
	#region properties
	private ILogger Logger
	{
		get;
		set;
	}
	#endregion

	public override void Init ()
	{
		base.Init();
		// Each subscription made here is removed in Dispose; the two lists must stay in step or
		// handlers keep firing on a disposed manager.
		NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.WallRowManager.DO_SELECT_WALL_ROW", this.OnSelectWallRow);
		NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.WallRowManager.DO_ROTATE_WALL_ROW", this.OnRotateWallRow);
		NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.WallRowManager.DO_UPGRADE_WALL_ROW", this.OnLevelUpWallRow);
		CCMafiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_UPGRADEWALL>(this.OnMessageReceived_MSG_RESP_UPGRADEWALL, CCMafiaServerConnection.StateGame);
		this.buildingManager.BuildingSelectedEvent += this.OnBuildingSelected;
		this.buildingManager.BuildingMovedEvent += this.OnBuildingMoved;
		this.buildingManager.BuildingDeselectedEvent += this.OnBuildingDeselected;
	}

	/// <summary>
	/// While a row is selected, only the changed wall's connector pieces are set to the row layout;
	/// otherwise the wall gets the base class's full mesh update.
	/// </summary>
	protected override void ModelChangeHandler(int pUniqueID, Transform pSceneObjectTransform)
	{
		BuildingEntity wallEntity = buildingManager.GetRegisteredBuildingEntity(pUniqueID);
		if(wallEntity.IsWall())
		{
			if(this.selectedEntity == this.wallRowEntity)
			{
				PlayerBuildingEntity playerBuildingEntity = wallEntity as PlayerBuildingEntity;
				if(playerBuildingEntity != null)
				{
					UpdateSingleWallRow(playerBuildingEntity);
				}
			}
			else
			{
				UpdateWallMeshes(wallEntity);
			}
		}
	}

	/// <summary>
	/// A wall with no east, west, north or south neighbour leaves rowDirection Invalid and nothing
	/// is selected. Otherwise SetSelectedBuilding reports wallRowEntity, and OnBuildingSelected
	/// then adjusts the row's meshes and sends the selection notification.
	/// </summary>
	private void OnSelectWallRow()
	{
		if (IsPlayerWall(this.selectedEntity))
		{
			GetWallRowBuildingEntities((PlayerBuildingEntity)this.selectedEntity, this.wallRowInfo);

			// check if the row actually includes other walls
			if (this.wallRowInfo.rowDirection != JALVEDOR.CCMafia.Buildings.Wall.RowDirection.Invalid)
			{
				this.wallRowEntity.Init(this.wallRowInfo.rowEntities, this.wallRowInfo.rowDirection, this.buildingManager, this.buildingManager.Grid);
				this.buildingManager.SetSelectedBuilding(this.wallRowEntity);
			}
		}
	}
	private void OnRotateWallRow()
	{
		if (this.selectedEntity == this.wallRowEntity)
		{
			this.wallRowEntity.RotateWallRow();
		}
	}
	
	private void OnLevelUpWallRow()
	{
		if (this.selectedEntity == this.wallRowEntity)
		{
			MSG_REQUEST_UPGRADEWALL levelUpMsg = new MSG_REQUEST_UPGRADEWALL();
			// DataLen counts the wall ids stored so far and is advanced as each one is written.
			levelUpMsg.DataLen = 0;
			
			// only level up walls that can be levelled up, keep track of each valid wall
			foreach(PlayerBuildingEntity playerBuildingEntity in this.wallRowEntity.WallEntities)
			{
				BuildingData<DefendableBuildingLevelData> wallBuildingData = GameData.Instance.BuildingData.GetWallData();
				// A wall is sent only if a level above its own exists. With 10 levels, a wall at
				// level 8 is sent (9 < 10) and one at level 9 is skipped (10 is not < 10).
				if(playerBuildingEntity.Level + 1 < wallBuildingData.Levels.Length)
				{
					levelUpMsg.Data[levelUpMsg.DataLen++] = (ushort)playerBuildingEntity.IndexId;
				}
			}
			// Sent even when no wall qualified, with DataLen left at 0.
			CCMafiaServerConnection.Instance.SendMessage(levelUpMsg);
		}
	}
	
	/// <summary>
	/// Each id in the response is looked up, upgraded locally, and its new level stored at the same
	/// index; ids that are not player buildings leave a 0 there. For ids [5, 9] where 9 is not
	/// found, wallRowLevels becomes [new level of 5, 0].
	/// </summary>
	private void OnMessageReceived_MSG_RESP_UPGRADEWALL(IMessage pMessage)
	{
		MSG_RESP_UPGRADEWALL levelUpResponse = NetMsg.Cast<MSG_RESP_UPGRADEWALL>(pMessage);

		// level-up each building in the wall row that was specified in the response
		PlayerBuildingEntity playerBuildingEntity = null;
		
		WallRowManagerNotification.WallRowInfo wallRowInfo = new WallRowManagerNotification.WallRowInfo();
		wallRowInfo.wallRowLevels = new int[levelUpResponse.DataLen];
		for (int i = 0; i < levelUpResponse.DataLen; ++i)
		{
			playerBuildingEntity = this.buildingManager.GetRegisteredBuildingEntity(levelUpResponse.Data[i]) as PlayerBuildingEntity;
			if(playerBuildingEntity == null)
			{
				continue;
			}
			
			playerBuildingEntity.LevelUpgraded(null);
			wallRowInfo.wallRowLevels[i] = playerBuildingEntity.Level;
		}
		
		// update levels table so it is updated correctly when swapping bases
		if(this.buildingManager.GetType() == typeof(PlayerBaseBuildingManager))
		{
			((PlayerBaseBuildingManager)this.buildingManager).UpdateBuildingsLevelTable();
		}
		
		// notify-events
		NotificationCenter.Instance.Notify<WallRowManagerNotification.WallRowInfo>("JALVEDOR.NC.Manager.WallRowManager.WALL_ROW_UPGRADED", wallRowInfo);
	}
	
	/// <summary>
	/// Stored first, because the command handlers and ModelChangeHandler all decide from
	/// selectedEntity.
	/// </summary>
	private void OnBuildingSelected(System.Object pSender, BuildingSelectionEventArgs pEventArgs)
	{
		this.selectedEntity = pEventArgs.Entity;

		Logger.Log("OnBuildingSelected ", pEventArgs.Entity.ToString());
		
		if(IsPlayerWall(this.selectedEntity))
		{
			// A single wall hides its own connectors and the neighbour pieces that join it.
			UpdateSelectedWallMeshes((PlayerBuildingEntity)this.selectedEntity);
		}
		else if(this.selectedEntity == this.wallRowEntity)
		{
			UpdateWallRowAfterSelection();
			NotifyWallRowSelection(this.wallRowEntity);
		}
	}

	/// <summary>
	/// Works from the stored selectedEntity rather than the event's entity, and clears it only
	/// after the meshes are restored.
	/// </summary>
	private void OnBuildingDeselected(System.Object pSender, BuildingSelectionEventArgs pEventArgs)
	{
		if (pEventArgs.Entity is PlayerBuildingEntity)
			Logger.Log("OnBuildingDeselected ", ((PlayerBuildingEntity)pEventArgs.Entity).EntityData.Name);

		if (IsPlayerWall(this.selectedEntity))
		{
			UpdateDeselectedWallMeshes((PlayerBuildingEntity)this.selectedEntity);
		}
		else if(this.selectedEntity == this.wallRowEntity)
		{
			UpdateWallRowEntityMeshesAfterDeselection();
			NotifyWallRowDeselection(this.wallRowEntity);
		}
		

		this.selectedEntity = null;
	}

	private void OnBuildingMoved(System.Object pSender, BuildingManagerEventArgs pEventArgs)
	{
	}

	/// <summary>
	/// For each wall except the last, its neighbours are updated first and then the piece across
	/// the row's axis is hidden: south in a horizontal row, east in a vertical one.
	/// </summary>
	private void UpdateWallRowAfterSelection()
	{
		WallEntityHelper wallEntityHelper = null;
		for (int i = 0; i < this.wallRowInfo.rowEntities.Count-1; ++i)
		{
			PlayerBuildingEntity playerBuildingEntity = this.wallRowInfo.rowEntities[i];
			UpdateAdjacentWallMeshes(playerBuildingEntity);
			wallEntityHelper = playerBuildingEntity.SceneObject.GetComponent<WallEntityHelper>();
			if (this.wallRowInfo.rowDirection == Wall.RowDirection.Horizontal)
			{
				wallEntityHelper.ShowSouth(false);
			}
			else
			{
				wallEntityHelper.ShowEast(false);
			}
		}
		
		// last pillar is different because it's one less than the row entities count
		PlayerBuildingEntity lastPlayerBuildingEntity = this.wallRowInfo.rowEntities[this.wallRowInfo.rowEntities.Count-1];
		UpdateAdjacentWallMeshes(lastPlayerBuildingEntity);
		wallEntityHelper = lastPlayerBuildingEntity.SceneObject.GetComponent<WallEntityHelper>();
		// Nothing follows this wall along the row, so both pieces are hidden.
		wallEntityHelper.ShowSouth(false);
		wallEntityHelper.ShowEast(false);
	}

	/// <summary>
	/// Re-applies the row layout to one wall after its model changed; a wall not found in
	/// wallRowInfo is left untouched.
	/// </summary>
	private void UpdateSingleWallRow(PlayerBuildingEntity pEntity)
	{
		int entityIndex = -1;
		for (int i = 0; i < this.wallRowInfo.rowEntities.Count-1; ++i)
		{
			if(this.wallRowInfo.rowEntities[i] == pEntity)
			{
				entityIndex = i;
				break;
			}
		}
		
		if(entityIndex >= 0)
		{
			PlayerBuildingEntity playerBuildingEntity = this.wallRowInfo.rowEntities[entityIndex];
			WallEntityHelper wallEntityHelper = playerBuildingEntity.SceneObject.GetComponent<WallEntityHelper>();
			
			if (entityIndex == (this.wallRowInfo.rowEntities.Count-1))
			{
				wallEntityHelper.ShowSouth(false);
				wallEntityHelper.ShowEast(false);
			}
			else
			{
				// The piece along the row is shown and the one across it hidden, as selection left
				// the other walls.
				if(this.wallRowInfo.rowDirection == Wall.RowDirection.Horizontal)
				{
					wallEntityHelper.ShowSouth(false);
					wallEntityHelper.ShowEast(true);
				}
				else
				{
					wallEntityHelper.ShowEast(false);
					wallEntityHelper.ShowSouth(true);
				}
			}
		}
	}

	/// <summary>
	/// Every wall in the row, the last included, gets a full mesh update followed by an update of
	/// its neighbours.
	/// </summary>
	private void UpdateWallRowEntityMeshesAfterDeselection()
	{
		for (int i = 0; i < this.wallRowInfo.rowEntities.Count; ++i)
		{
			UpdateWallMeshes(this.wallRowInfo.rowEntities[i]);
			UpdateAdjacentWallMeshes(this.wallRowInfo.rowEntities[i]);
		}
	}

	/// <summary>
	/// Hides this wall's south and east pieces, plus the north neighbour's south piece and the west
	/// neighbour's east piece; a missing neighbour, or one that is not a player building, is
	/// skipped.
	/// </summary>
	private void UpdateSelectedWallMeshes(PlayerBuildingEntity pEntity)
	{
		WallEntityHelper wallEntityHelper = pEntity.SceneObject.GetComponent<WallEntityHelper>();
		wallEntityHelper.ShowSouth(false);
		wallEntityHelper.ShowEast(false);
		
		PlayerBuildingEntity adjacentWall = GetAdjacentWall(pEntity, Wall.WallAdjacency.North) as PlayerBuildingEntity;
		if (adjacentWall != null)
		{
			wallEntityHelper = adjacentWall.SceneObject.GetComponent<WallEntityHelper>();
			wallEntityHelper.ShowSouth(false);
		}
		adjacentWall = GetAdjacentWall(pEntity, Wall.WallAdjacency.West) as PlayerBuildingEntity;
		if (adjacentWall != null)
		{
			wallEntityHelper = adjacentWall.SceneObject.GetComponent<WallEntityHelper>();
			wallEntityHelper.ShowEast(false);
		}
	}

	/// <summary>
	/// Reverses UpdateSelectedWallMeshes: the wall's own pieces are recomputed by UpdateWallMeshes,
	/// and the two neighbour pieces are forced back on.
	/// </summary>
	private void UpdateDeselectedWallMeshes(PlayerBuildingEntity pEntity)
	{
		WallEntityHelper wallEntityHelper = pEntity.SceneObject.GetComponent<WallEntityHelper>();
		UpdateWallMeshes(pEntity);

		PlayerBuildingEntity adjacentWall = GetAdjacentWall(pEntity, Wall.WallAdjacency.North) as PlayerBuildingEntity;
		if (adjacentWall != null)
		{
			wallEntityHelper = adjacentWall.SceneObject.GetComponent<WallEntityHelper>();
			wallEntityHelper.ShowSouth(true);
		}
		adjacentWall = GetAdjacentWall(pEntity, Wall.WallAdjacency.West) as PlayerBuildingEntity;
		if (adjacentWall != null)
		{
			wallEntityHelper = adjacentWall.SceneObject.GetComponent<WallEntityHelper>();
			wallEntityHelper.ShowEast(true);
		}
	}

	/// <summary>
	/// Horizontal wins: a wall with an east or west neighbour is treated as horizontal even if it
	/// also has north or south neighbours.
	/// </summary>
	private void GetWallRowBuildingEntities(PlayerBuildingEntity pEntity, WallRowInfo pWallRowInfo)
	{
		pWallRowInfo.Reset();
		if (IsThereHorizontalRow(pEntity))
		{
			GetWallRowBuildingEntities(pEntity, pWallRowInfo.rowEntities, false);
			pWallRowInfo.rowDirection = Wall.RowDirection.Horizontal;
		}
		else if (IsThereVerticalRow(pEntity))
		{
			GetWallRowBuildingEntities(pEntity, pWallRowInfo.rowEntities, true);
			pWallRowInfo.rowDirection = Wall.RowDirection.Vertical;
		}
	}

	// Search for all neighbour walls in this row/column and make list
	private void GetWallRowBuildingEntities(PlayerBuildingEntity pEntity, List<PlayerBuildingEntity> pWallList, bool pIsVertical)
	{
		Wall.WallAdjacency wfirst = Wall.WallAdjacency.West;
		Wall.WallAdjacency wsecond = Wall.WallAdjacency.East;

		if (pIsVertical)
		{
			wfirst = Wall.WallAdjacency.North;
			wsecond = Wall.WallAdjacency.South;
		}
		
		// Add entities from first direction
		PlayerBuildingEntity tmpEntity = GetAdjacentWall(pEntity, wfirst) as PlayerBuildingEntity;
		while (tmpEntity != null)
		{
			// Inserting at the front keeps the list ordered from the far end inward. For walls in
			// columns 1 to 4 with column 3 passed in, the west walk finds 2 then 1, giving [1, 2];
			// adding 3 and walking east gives [1, 2, 3, 4].
			pWallList.Insert(0, tmpEntity);
			tmpEntity = GetAdjacentWall(tmpEntity, wfirst) as PlayerBuildingEntity;
		}

		// now add the base entity and all the entities from the direction wsecond
		pWallList.Add(pEntity);

		tmpEntity = GetAdjacentWall(pEntity, wsecond) as PlayerBuildingEntity;
		while (tmpEntity != null)
		{
			pWallList.Add(tmpEntity);
			tmpEntity = GetAdjacentWall(tmpEntity, wsecond) as PlayerBuildingEntity;
		}
	}

	/// <summary>
	/// True when at least one neighbour on this axis is a player building; IsThereHorizontalRow
	/// applies the same test east-west.
	/// </summary>
	private bool IsThereVerticalRow(PlayerBuildingEntity pEntity)
	{
		PlayerBuildingEntity adjacentWall1 = GetAdjacentWall(pEntity, Wall.WallAdjacency.North) as PlayerBuildingEntity;
		PlayerBuildingEntity adjacentWall2 = GetAdjacentWall(pEntity, Wall.WallAdjacency.South) as PlayerBuildingEntity;
		
		return adjacentWall1 != null || adjacentWall2 != null;
	}
	
	private bool IsThereHorizontalRow(PlayerBuildingEntity pEntity)
	{
		PlayerBuildingEntity adjacentWall1 = GetAdjacentWall(pEntity, Wall.WallAdjacency.East) as PlayerBuildingEntity;
		PlayerBuildingEntity adjacentWall2 = GetAdjacentWall(pEntity, Wall.WallAdjacency.West) as PlayerBuildingEntity;
	
		return adjacentWall1 != null || adjacentWall2 != null;
	}

	/// <summary>
	/// Sends the row's current levels, in WallEntities order, to row-selection listeners.
	/// </summary>
	private void NotifyWallRowSelection(WallRowEntity pWallRowEntity)
	{
		WallRowManagerNotification.WallRowInfo wallRowInfo;
		BuildWallRowInfo(pWallRowEntity, out wallRowInfo);
		NotificationCenter.Instance.Notify<WallRowManagerNotification.WallRowInfo>("JALVEDOR.NC.Manager.WallRowManager.WALL_ROW_SELECTED", wallRowInfo);
	}
	
	private void NotifyWallRowDeselection(WallRowEntity pWallRowEntity)
	{
		WallRowManagerNotification.WallRowInfo wallRowInfo;
		BuildWallRowInfo(pWallRowEntity, out wallRowInfo);
		NotificationCenter.Instance.Notify<WallRowManagerNotification.WallRowInfo>("JALVEDOR.NC.Manager.WallRowManager.WALL_ROW_DESELECTED", wallRowInfo);
	}
	/// <summary>
	/// One level per wall, so the array length equals the number of walls in the row.
	/// </summary>
	private void BuildWallRowInfo(WallRowEntity pWallRowEntity, out WallRowManagerNotification.WallRowInfo pWallRowInfoOUT)
	{
		pWallRowInfoOUT = new WallRowManagerNotification.WallRowInfo();
		pWallRowInfoOUT.wallRowLevels = new int[pWallRowEntity.WallEntities.Length];
		for (int i = 0; i < pWallRowEntity.WallEntities.Length; ++i)
		{
			pWallRowInfoOUT.wallRowLevels[i] = pWallRowEntity.WallEntities[i].Level;
		}
	}
	
	/// <summary>
	/// False for null, for the row entity and for non-wall buildings, so a row selection never
	/// takes the single-wall paths.
	/// </summary>
	private bool IsPlayerWall(ISelectableBuildingEntity pEntity)
	{
		PlayerBuildingEntity playerBuildingEntity = pEntity as PlayerBuildingEntity;
		return playerBuildingEntity != null && playerBuildingEntity.IsWall();
	}
	
	public override void Dispose ()
	{
		base.Dispose ();
		NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.WallRowManager.DO_SELECT_WALL_ROW", this.OnSelectWallRow);
		NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.WallRowManager.DO_ROTATE_WALL_ROW", this.OnRotateWallRow);
		NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.WallRowManager.DO_UPGRADE_WALL_ROW", this.OnLevelUpWallRow);
		CCMafiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_UPGRADEWALL>(this.OnMessageReceived_MSG_RESP_UPGRADEWALL);
		this.buildingManager.BuildingSelectedEvent -= this.OnBuildingSelected;
		this.buildingManager.BuildingMovedEvent -= this.OnBuildingMoved;
		this.buildingManager.BuildingDeselectedEvent -= this.OnBuildingDeselected;
	}
	
	/// <summary>
	/// Declared with new rather than override, so the mesh refresh runs only when the call is made
	/// through a WallRowManager reference; a call through a WallManager reference runs only the
	/// base method.
	/// </summary>
	public new void AutoCreateNextWall(PlayerBuildingEntity pEntity)
	{
		base.AutoCreateNextWall(pEntity);
		UpdateSelfAndAllAdjacentWallMeshes(pEntity);
	}
	
	/// <summary>
	/// Refreshes the wall itself, then each existing neighbour: south, west, north and east, in
	/// that order.
	/// </summary>
	protected void UpdateSelfAndAllAdjacentWallMeshes(BuildingEntity pEntity)
	{
		// update this wall and all the neighbours
		UpdateWallMeshes(pEntity);		
		BuildingEntity adjacentWall = GetAdjacentWall(pEntity, Wall.WallAdjacency.South);
		if(adjacentWall != null)
		{
			UpdateWallMeshes(adjacentWall);
		}
		adjacentWall = GetAdjacentWall(pEntity, Wall.WallAdjacency.West);
		if(adjacentWall != null)
		{
			UpdateWallMeshes(adjacentWall);
		}
		adjacentWall = GetAdjacentWall(pEntity, Wall.WallAdjacency.North);
		if(adjacentWall != null)
		{
			UpdateWallMeshes(adjacentWall);
		}
		adjacentWall = GetAdjacentWall(pEntity, Wall.WallAdjacency.East);
		if(adjacentWall != null)
		{
			UpdateWallMeshes(adjacentWall);
		}
	}
}
}
