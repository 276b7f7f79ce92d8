/*
 * Fills the player-view screen's labels: the viewed player's name from the viewed-data container,
 * and the local player's name and resources from the player data container. Start subscribes to
 * both containers and to the escape notification, then draws each set of labels once from the
 * current data; OnDestroy undoes all three subscriptions. The escape key and the return button
 * both send the same return-home request.
 */
using UnityEngine;
using JALVEDOR.DC;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.NC;
using JALVEDOR.UI;
using JALVEDOR.CCMafia.UI;

public class PlayerViewMenu : MonoBehaviour
{	
#region public field	
	public UILabel labelPlayerViewName;

	public UILabel labelPlayerName;
	public UILabel labelPlayerGold;
	public UILabel labelPlayerMaxGold;	
	public UILabel labelPlayerMana;
	public UILabel labelPlayerMaxMana;
	
	public UILabel labelPlayerMight;
	
#endregion		
	
#region private field
	private DataContainer<PlayerViewData> playerViewedDataContainer; 
	private DataContainer<PlayerData> playerDataContainer;
#endregion	

	private void Start()
	{
		NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.Player.ANDROID_DEVICE_ESCAPE", OnGameMenuEscapeNotificationHandler);
		
		// data
		playerViewedDataContainer = DataCenter.Instance.GetData<PlayerViewData>("JALVEDOR.SharedData.PLAYER_VIEWED_DATA_ID");
		playerViewedDataContainer.OnDataChanged += OnViewedDataChangeHandler;
		// Called directly so the labels show the current data before any change event arrives.
		OnViewedDataChangeHandler(playerViewedDataContainer.Data);
		
		playerDataContainer = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PlayerData");
		playerDataContainer.OnDataChanged += OnPlayerDataChangeHandler;
		OnPlayerDataChangeHandler(playerDataContainer.Data);
	}
	
#region Data Change	
	void OnViewedDataChangeHandler(PlayerViewData pNewData)
	{
		labelPlayerViewName.text = pNewData.PlayerName;
	}
	
	void OnPlayerDataChangeHandler(PlayerData pNewData)
	{
		// The name comes from PlayerManager, not from the data passed in; the capacity labels put
		// text 1838 and a space before the "N0"-formatted value.
		labelPlayerName.text = PlayerManager.Instance.PlayerName;
		labelPlayerGold.text = pNewData.Gold.ToString("N0");
		labelPlayerMaxGold.text = JALVEDOR.CCMafia.UI.TextHelper.GetText(1838) + " " + pNewData.MaxGold.ToString("N0");
		labelPlayerMana.text = pNewData.Mana.ToString("N0");
		labelPlayerMaxMana.text = JALVEDOR.CCMafia.UI.TextHelper.GetText(1838) + " " + pNewData.MaxMana.ToString("N0");

		labelPlayerMight.text = pNewData.Might.ToString("N0");
	}
#endregion
	
	
#region Button Event Handler
#region Graphical Events
	private void OnGameMenuEscapeNotificationHandler()
    {
    	NotificationCenter.Instance.Notify("JALVEDOR.NC.Context.PlayerViewContext.PLAYERVIEW_CONTEXT_REQUEST_RETURN_HOME");
    }
#endregion
	
	public void OnButtonReturnGetClick()
	{
		NotificationCenter.Instance.Notify("JALVEDOR.NC.Context.PlayerViewContext.PLAYERVIEW_CONTEXT_REQUEST_RETURN_HOME");
	}		
#endregion
	
	void OnDestroy()
	{
		NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.Player.ANDROID_DEVICE_ESCAPE", OnGameMenuEscapeNotificationHandler);
	
		playerViewedDataContainer.OnDataChanged -= OnViewedDataChangeHandler;
		playerDataContainer.OnDataChanged -= OnPlayerDataChangeHandler;
			
		playerViewedDataContainer = null;
		playerDataContainer = null;
	}
}
