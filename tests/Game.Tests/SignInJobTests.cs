/*
 * Drives the booted game's sign-in, reconnect, maintenance-gate and settings flows by calling the
 * same entry points that buttons, notifications and native callbacks use. After each call the test
 * waits on frames until the client reaches a state, then compares the client's singletons and
 * PlayerPrefs with the server's accounts and sessions. Server state is always read and written
 * under a lock on Boot.Servers.State. The helpers add a notification listener before acting and
 * remove it in a finally, so no listener outlives its call. Tests put back the names, keys,
 * bindings, configuration values and windows they change, so the next test starts from a signed-in
 * base.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using JALVEDOR.CCMafia.Authentication;
using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.GameConnect;
using JALVEDOR.CCMafia.Network;
using JALVEDOR.CCMafia.UI;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;
using JALVEDOR.SOP;
using JALVEDOR.UI;
using Server;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	/// <summary>The sign-in, connection and settings jobs in the booted game, each started by the
	/// call its button, handler or native callback makes, through the client's own code, the
	/// platform and the servers' stand-in.</summary>
	public class SignInJobTests : BootedGame
	{
		/// <summary>Reloads the game as the reconnect notice's OK does, until the base is back.</summary>
		static void Reload()
		{
			// Raising this notification takes the same path as the reconnect notice's OK. The wait
			// needs both the base on the client and a session for the same user on the server, so
			// the reload only counts as done once its login has reached the server.
			NotificationCenter.Instance.Notify(GameConnectManagerNotification.MSG_REQUEST_RELOAD_GAME);
			Frames.UntilLive(() => BaseLoaded() && OnServer(u => Boot.Servers.State.SessionOf(u.UserId)) != null);
		}

		/// <summary>The floating text's last lines (OverScreenText.cs:20).</summary>
		static string Toast()
		{
			// The toast is found by its clone name. With none on screen the result is an empty
			// string, so a StartsWith check against it fails instead of throwing.
			GameObject text = GameObject.Find("OverText(Clone)");
			return text == null ? string.Empty : text.GetComponentInChildren<UILabel>().text;
		}

		/// <summary>The settings window, opened as the main menu's settings button does.</summary>
		static SettingSection Settings()
		{
			SettingSection.OpenWindow();
			// OpenWindow shows the window and Window<T> returns that instance. Two frames pass
			// before it is handed back, so tests read the window after its first updates have run.
			SettingSection settings = Window<SettingSection>();
			Frames.Run(2);
			return settings;
		}

		/// <summary>Closes the windows a test left open.</summary>
		static void CloseWindows()
		{
			WindowManager.Instance.PopAllDialogs();
			// Waits for both window types to be gone, because a popped dialog may still be in the
			// scene on the same frame.
			Frames.Until(() => Object.FindObjectOfType<SettingSection>() == null && Object.FindObjectOfType<PromptPopup>() == null);
		}

		/// <summary>The bind results posted while pAction runs and the frames after it.</summary>
		static List<bool> BindResults(Action pAction, Func<List<bool>, bool> pDone)
		{
			List<bool> results = new List<bool>();
			// The listener is added before pAction runs, so a result that pAction posts straight
			// away is still recorded.
			NotifyDelegate<bool> listener = pResult => results.Add(pResult);
			NotificationCenter.Instance.AddListener<bool>(SopManagerNotification.MSG_ACCOUNT_BIND_RESULT, listener);
			try
			{
				pAction();
				// pDone decides when enough results have arrived; for a single answer callers pass
				// Count > 0.
				Frames.UntilLive(() => pDone(results));
			}
			finally
			{
				// Removed even when the wait fails, so the listener never collects results for a
				// later test.
				NotificationCenter.Instance.RemoveListener<bool>(SopManagerNotification.MSG_ACCOUNT_BIND_RESULT, listener);
			}
			return results;
		}

		/// <summary>The platform's configuration with pValues, checked again as at the start
		/// (GameStarter.cs:45), until its notice shows; the platform's values are restored.</summary>
		static GameConnectPop Gate(params (string Key, string Value)[] pValues)
		{
			GameConnectPop popup = GameConnectManager.Instance.gameConnectPopup;
			Dictionary<string, string> published;
			// The published values are copied before any are overwritten, so the finally block can
			// write back exactly what the platform had.
			lock (Boot.Servers.State)
			{
				published = new Dictionary<string, string>(Boot.Servers.Platform.Update);
				foreach ((string Key, string Value) value in pValues)
				{
					Boot.Servers.Platform.Update[value.Key] = value.Value;
				}
			}
			try
			{
				// InitEmpty runs the start's configuration check again against the altered values.
				// The wait ends only once the notice becomes active, so every caller passes values
				// that raise a notice.
				SopGameMaintanceManager.Instance.InitEmpty();
				Frames.UntilLive(() => popup.gameObject.activeSelf);
			}
			finally
			{
				// The values are restored even if the wait fails, so later tests and reloads see
				// the platform's own configuration.
				lock (Boot.Servers.State)
				{
					foreach (KeyValuePair<string, string> value in published)
					{
						Boot.Servers.Platform.Update[value.Key] = value.Value;
					}
				}
			}
			return popup;
		}

		/// <summary>Ends a gate left waiting on its notice and hides the notice.</summary>
		static void CloseGate(GameConnectPop pPopup)
		{
			// Destroying the maintenance manager ends the gate that is still waiting.
			// InitGameConnect then puts the popup back in its reconnect state before it is hidden,
			// and one frame lets the destruction take effect.
			Object.Destroy(SopGameMaintanceManager.Instance.gameObject);
			pPopup.InitGameConnect();
			NGUITools.SetActive(pPopup.gameObject, false);
			Frames.Run(1);
		}

		/// <summary>Signs in as the start does (SopLoginAndBindHelper.cs:200), or as pStart does,
		/// until the platform's id and key are ready.</summary>
		static (string Id, string Key) SignIn(Action pStart = null)
		{
			(string Id, string Key)? ready = null;
			// Only the id and key are kept; the third argument is ignored. ready stays null until
			// the notification arrives, so reading Value after the wait is safe.
			NotifyDelegate<string, string, string> listener = (pId, pKey, pGuest) => ready = (pId, pKey);
			NotificationCenter.Instance.AddListener<string, string, string>(SopManagerNotification.MSG_IGGID_READY, listener);
			// With no pStart the default is SopLogin, the same call the start makes. Tests pass
			// their own start to change the conditions around that call, for example the proxy.
			try
			{
				(pStart ?? SopLoginAndBindHelper.Instance.SopLogin)();
				Frames.UntilLive(() => ready != null);
			}
			finally
			{
				NotificationCenter.Instance.RemoveListener<string, string, string>(SopManagerNotification.MSG_IGGID_READY, listener);
			}
			return ready.Value;
		}

		/// <summary>Binds the account to the Google account pAccount as the plugin reports the player's
		/// choice (SopMessageNotification.cs:51) and runs pAction; then the platform drops the binding
		/// and the device signs in as a guest again.</summary>
		static void WithGoogleBound(string pAccount, Action pAction)
		{
			try
			{
				// The binding has to report exactly one result, and it must be true, before
				// pAction runs.
				Assert.Equal(new[] { true }, BindResults(() => GameObject.Find("PushNotification").SendMessage("GooglePlayBindingLoginSucceeded", pAccount),
					pResults => pResults.Count > 0));
				pAction();
			}
			finally
			{
				lock (Boot.Servers.State)
				{
					// The binding key is the platform name, a colon and the account. Removing it
					// unbinds the account on the server.
					Boot.Servers.Accounts.Bindings.Remove(PlatformServer.GOOGLE + ":" + pAccount);
				}
				PlayerPrefs.SetString("ACCESSKEY", "stale");
				// A saved key the platform never issued makes the sign-in check fail. The device
				// then signs in again and gets a new guest key, which leaves it as a guest for the
				// next test.
				SignIn();
			}
		}

		/// <summary>The platform's account of a live key, or 0.</summary>
		static long PlatformIdOf(string pKey)
		{
			lock (Boot.Servers.State)
			{
				// IdOfKey gives 0 for a key the platform no longer accepts; the guest-switch test
				// relies on this for the replaced key.
				return Boot.Servers.Accounts.IdOfKey(pKey);
			}
		}

		[Fact]
		public void TheStartSignsTheDeviceInAsAPlatformGuestAndAddsTheShortcut()
		{
			long id = long.Parse(SopGameProperty.Instance.JalvedorId);

			// The key the client holds must map to the same platform id on the server. AuthManager
			// must then use that id as both its platform id and its user id.
			Assert.Equal(id, PlatformIdOf(SopGameProperty.Instance.SignedKey));
			Assert.Equal((id, id), (AuthManager.Instance.JalvedorId, AuthManager.Instance.UserID));
			Assert.Equal(("4", "1"), (PlayerPrefs.GetString("LoginType"), PlayerPrefs.GetString("ShortCut")));
			// The install tracker has no referral, so nothing is collected.
			Assert.False(PlayerPrefs.HasKey("AdxCollectId"));
		}

		[Fact]
		public void ASavedKeyIsCheckedAtSignInAndAnUnknownOneSignsTheDeviceInAgain()
		{
			string id = SopGameProperty.Instance.JalvedorId;
			string key = SopGameProperty.Instance.SignedKey;

			// Signing in with the saved key keeps both the id and the key.
			Assert.Equal((id, key), SignIn());
			// A saved key the platform never issued fails the check. The device signs in again
			// under the same id with a new key, which both the platform and the client then hold.
			PlayerPrefs.SetString("ACCESSKEY", "stale");
			(string Id, string Key) renewed = SignIn();

			Assert.Equal(id, renewed.Id);
			Assert.NotEqual(key, renewed.Key);
			Assert.Equal((long.Parse(id), renewed.Key), (PlatformIdOf(renewed.Key), SopGameProperty.Instance.SignedKey));
		}

		[Fact]
		public void WithThePlatformUnreachableTheKeyCheckWaitsOnTheReconnectNoticeAndRetries()
		{
			GameConnectPop popup = GameConnectManager.Instance.gameConnectPopup;
			string key = SopGameProperty.Instance.SignedKey;

			(string Id, string Key) ready = SignIn(() =>
			{
				IWebProxy platform = HttpClient.DefaultProxy;
				// Sending the platform's HTTP calls through a proxy on port 1 of the host makes
				// them fail. The proxy is restored before OK is pressed, so the retry that OK
				// starts can reach the platform.
				HttpClient.DefaultProxy = new WebProxy("http://" + GameServers.HOST + ":1");
				try
				{
					SopLoginAndBindHelper.Instance.SopLogin();
					Frames.UntilLive(() => popup.gameObject.activeSelf);
				}
				finally
				{
					HttpClient.DefaultProxy = platform;
				}
				// Text 551 is the same notice the lost-connection test expects.
				Assert.Equal(TextHelper.GetText(551), popup.labelContext.text);
				popup.OnButtonOK();
			});

			// The retry returns the old key, because the saved key was never replaced.
			Assert.Equal(key, ready.Key);
			Assert.False(popup.gameObject.activeSelf);
		}

		[Fact]
		public void AKeyThePlatformDidNotIssueIsRefusedAtLoginAndTheReconnectNoticeShows()
		{
			GameConnectPop popup = GameConnectManager.Instance.gameConnectPopup;
			string key = SopGameProperty.Instance.SignedKey;
			// The unissued key is in place only for this login. Restoring it in the finally lets
			// the reload started by OK log in with the real key.
			SopGameProperty.Instance.SetSignedKey("stale");
			try
			{
				// The reload's login (GameConnectManager.cs:259).
				NetworkManager.Instance.InitConnection();
				Frames.UntilLive(() => popup.gameObject.activeSelf);
			}
			finally
			{
				SopGameProperty.Instance.SetSignedKey(key);
			}

			// No session on the server shows that the game server refused the login.
			Assert.Null(OnServer(u => Boot.Servers.State.SessionOf(u.UserId)));
			popup.OnButtonOK();
			Frames.UntilLive(() => BaseLoaded() && OnServer(u => Boot.Servers.State.SessionOf(u.UserId)) != null);
			Assert.False(popup.gameObject.activeSelf);
		}

		[Fact]
		public void ANamedRoleIsKeptByTheServerAndClosesTheRoleWindow()
		{
			string name = OnServer(u => u.Name);
			// MainMenu.cs:340 opens it for a player with no role; its confirm button sends the name.
			RoleSection.OpenWindow();
			// The original name is saved first, so it can be written back on the server and a
			// reload can bring the client back to it.
			RoleSection role = Window<RoleSection>();
			role.nameInput.value = "Rook7";
			string named = null;
			// The single listener reads PlayerName when the create-role response arrives. This
			// shows the name is already set when the answer is announced.
			NotificationCenter.Instance.AddSingleListener<byte>(PlayerManagerNotification.CREATE_ROLE_RESPONSE, pCode => named = PlayerManager.Instance.PlayerName);
			role.OnConfirmName();
			Frames.UntilLive(() => PlayerManager.Instance.PlayerName == "Rook7");
			Frames.Until(() => Object.FindObjectOfType<RoleSection>() == null);

			// The answer is announced once the name is in.
			Assert.Equal("Rook7", named);
			// The test waits for both the new name and the role window to close before it checks
			// these.
			Assert.True(PlayerManager.Instance.IsPlayerRoleValid);
			Assert.Equal("Rook7", OnServer(u => u.Name));
			OnServer(u => u.Name = name);
			Reload();
			Assert.Equal(name, PlayerManager.Instance.PlayerName);
		}

		[Fact]
		public void ABuildingUnderConstructionIsBackAfterAReloadAndStillBuilding()
		{
			// Place builds the altar after the server user is given 500 more gold.
			PlayerBuildingEntity altar = Place(BuildingDataBag.BuildingType.HeroAltar, u => u.Gold += 500);

			Reload();

			// Still being built, and its first level's hero slots (Building.xml) already count.
			Assert.Equal((-1, true), (Buildings.GetRegisteredBuildingEntity(altar.IndexId).Level, Heroes.GetMaxHeroGridNumber() >= 3));
			// A level of -1 means the altar is still being built. Advancing the server clock by 30
			// lets construction finish, and the client sees level 0 without another reload.
			Boot.Servers.AdvanceClock(30);
			Frames.UntilLive(() => Buildings.GetRegisteredBuildingEntity(altar.IndexId).Level == 0);
		}

		[Fact]
		public void ARoleNameIsCheckedBeforeItIsSentAndATakenOneIsRefused()
		{
			RoleSection.OpenWindow();
			RoleSection role = Window<RoleSection>();
			string name = OnServer(u => u.Name);
			// RoleSection.cs:53-85: empty, too long, not starting with a letter, not a letter or digit.
			foreach ((string Name, int Text) refused in new[] { ("", 152), ("Abcdefghijklmnopq", 156), ("9lives", 154), ("Big boss", 153) })
			{
				// Each refused name is stopped on the client with its own text. No request reaches
				// the server, so the server name is unchanged afterwards.
				role.nameInput.value = refused.Name;
				role.OnConfirmName();
				Assert.StartsWith(TextHelper.GetText(refused.Text), Toast());
			}
			lock (Boot.Servers.State)
			{
				// A user 999999 holding the name makes the server see it as taken. That user is
				// removed in the finally, so the name does not stay taken.
				Boot.Servers.State.GetOrCreateUser(999999).Name = "Taken1";
			}
			try
			{
				role.nameInput.value = "Taken1";
				role.OnConfirmName();
				Frames.UntilLive(() => Toast().StartsWith(TextHelper.GetText(552)));
			}
			finally
			{
				lock (Boot.Servers.State)
				{
					Boot.Servers.State.Users.Remove(999999);
				}
			}

			Assert.Equal(name, OnServer(u => u.Name));
			// After a refusal the role window stays open; the test closes it itself.
			Assert.NotNull(Object.FindObjectOfType<RoleSection>());
			role.OnClose();
			Frames.Until(() => Object.FindObjectOfType<RoleSection>() == null);
		}

		[Fact]
		public void SwitchingToTheGuestSignsTheDeviceInAgainAndReloadsTheGame()
		{
			string id = SopGameProperty.Instance.JalvedorId;
			string key = SopGameProperty.Instance.SignedKey;
			Settings().OnGuestLogin();
			PromptPopup confirm = Window<PromptPopup>();
			// The switch asks for confirmation first, with text 34099.
			Assert.Equal(TextHelper.GetText(34099), confirm.ContentsLabel.text);

			confirm.OnConfirmButton();
			// A new key shows that the device signed in again. The second wait covers the reload
			// that follows.
			Frames.UntilLive(() => SopGameProperty.Instance.SignedKey != key);
			Frames.UntilLive(() => BaseLoaded() && OnServer(u => Boot.Servers.State.SessionOf(u.UserId)) != null);

			Assert.Equal((id, "4"), (SopGameProperty.Instance.JalvedorId, PlayerPrefs.GetString("LoginType")));
			Assert.StartsWith(TextHelper.GetText(34115), Toast());
			lock (Boot.Servers.State)
			{
				// The new key maps to the same platform id, and the replaced key no longer maps to
				// any account.
				Assert.Equal((long.Parse(id), 0L), (Boot.Servers.Accounts.IdOfKey(SopGameProperty.Instance.SignedKey), Boot.Servers.Accounts.IdOfKey(key)));
			}
			Assert.False(GameConnectManager.Instance.gameConnectPopup.gameObject.activeSelf);
		}

		[Fact]
		public void GoogleSignInWithNoAccountOnTheDeviceAsksToUpdatePlayServices()
		{
			string key = SopGameProperty.Instance.SignedKey;
			// One row in the login grid and none in the bound grid means only the guest is listed.
			SettingSection settings = Settings();
			// Only the guest row: the device has no Google account to list or bind.
			Assert.Equal((1, 0), (settings.loginUserGrid.transform.childCount, settings.BindedUserGrid.transform.childCount));

			// SettingLoginItem.cs:23 relays a row's click to SettingSection.LoginWithUserName.
			settings.LoginWithUserName("player@example.com");
			// After confirming, the client finds no Google account and shows a second prompt with
			// text 1891. Its confirm button opens a single page for the Play services package.
			Window<PromptPopup>().OnConfirmButton();
			PromptPopup update = null;
			// update is assigned inside the condition, so the prompt that matched on the last
			// check is the one whose button is pressed.
			Frames.Until(() => (update = Object.FindObjectOfType<PromptPopup>()) != null && update.ContentsLabel.text == TextHelper.GetText(1891));
			List<string> urls = OpenedUrls(update.OnConfirmButton);

			Assert.Contains("id=com.google.android.gms", urls.Single());
			// The key is unchanged, so this attempt did not sign the device in again.
			Assert.Equal(key, SopGameProperty.Instance.SignedKey);
			CloseWindows();
		}

		[Fact]
		public void BindingAGoogleAccountWithNoneOnTheDeviceShowsTheFailure()
		{
			// SettingSection.cs:90, the bind row's confirmed account.
			List<bool> results = BindResults(() => SopLoginAndBindHelper.Instance.BindThirdPartAccountWithName("player@example.com"),
				pResults => Toast().StartsWith("player@example.com"));

			// With no Google account on the device, no bind result is posted and only a toast that
			// starts with the account appears.
			Assert.Empty(results);
			Assert.False(AuthManager.Instance.IsBinded);
		}

		[Fact]
		public void BindingByKeyWithNoThirdPartyAccountIsRefusedByThePlatform()
		{
			SettingSection settings = Settings();

			List<bool> results = BindResults(settings.OnBindUser, pResults => pResults.Count > 0);

			// The platform answers with a single false, and the client stays unbound.
			Assert.Equal(new[] { false }, results);
			Assert.False(AuthManager.Instance.IsBinded);
			CloseWindows();
		}

		[Fact]
		public void AnAccountBoundToGoogleReadsAsBoundAfterSwitchingToTheGuest()
		{
			WithGoogleBound("rook@example.com", () =>
			{
				string key = SopGameProperty.Instance.SignedKey;
				Settings().OnGuestLogin();
				Window<PromptPopup>().OnConfirmButton();
				Frames.UntilLive(() => SopGameProperty.Instance.SignedKey != key);
				Frames.UntilLive(() => BaseLoaded() && OnServer(u => Boot.Servers.State.SessionOf(u.UserId)) != null);

				// The binding belongs to the account and not to the key, so a fresh guest sign-in
				// on the same device still reads as bound.
				Assert.Equal((true, "1"), (AuthManager.Instance.IsBinded, PlayerPrefs.GetString("Bind")));
			});
		}

		[Fact]
		public void AGoogleAccountBoundToAnotherPlayerStaysWithItAndTheBindSaysSo()
		{
			WithGoogleBound("bishop@example.com", () =>
			{
				long first = long.Parse(SopGameProperty.Instance.JalvedorId);
				// A second device (SopLoginAndBindHelper.cs:936, SopMessageNotification.cs:131-136)
				// signs in as a new guest and binds the same Google account.
				FieldInfo device = typeof(SystemInfo).GetField("uniqueIdentifier", BindingFlags.NonPublic | BindingFlags.Static);
				// The device identifier is kept in a non-public static field of SystemInfo.
				// Setting it through reflection gives the client a different device for the
				// sign-in.
				object firstDevice = device.GetValue(null);
				try
				{
					device.SetValue(null, "second-device");
					PlayerPrefs.SetString("ACCESSKEY", "stale");
					SignIn();
					// A different device gets a new guest account, so its id differs from the
					// first.
					Assert.NotEqual(first, long.Parse(SopGameProperty.Instance.JalvedorId));
					Assert.Equal(new[] { false }, BindResults(() => GameObject.Find("PushNotification").SendMessage("GooglePlayBindingLoginSucceeded", "bishop@example.com"),
						pResults => pResults.Count > 0));

					Assert.StartsWith(TextHelper.GetText(34140), Toast());
					lock (Boot.Servers.State)
					{
						// The binding still points at the first account after the refused bind.
						Assert.Equal(first, Boot.Servers.Accounts.Bindings[PlatformServer.GOOGLE + ":bishop@example.com"]);
					}
				}
				finally
				{
					// The first device is restored, so the sign-in in WithGoogleBound's finally
					// returns to the first account.
					device.SetValue(null, firstDevice);
				}
			});
		}

		[Fact]
		public void GoogleSignInWithTheBoundAccountSignsInToItsAccountAndReloads()
		{
			string id = SopGameProperty.Instance.JalvedorId;
			string key = SopGameProperty.Instance.SignedKey;
			// The plugin reports the Google account the player signed in with (SopMessageNotification.cs:41);
			// one bound to no account is refused.
			GameObject.Find("PushNotification").SendMessage("GooglePlayLoginSucceeded", "knight@example.com");
			// The account is not bound yet, so the sign-in is refused with text 34109 and the key
			// stays the same.
			Frames.UntilLive(() => Toast().StartsWith(TextHelper.GetText(34109)));
			Assert.Equal(key, SopGameProperty.Instance.SignedKey);

			WithGoogleBound("knight@example.com", () =>
			{
				// The key is read again inside the binding, so the wait below compares against the
				// key held just before this sign-in.
				key = SopGameProperty.Instance.SignedKey;
				GameObject.Find("PushNotification").SendMessage("GooglePlayLoginSucceeded", "knight@example.com");
				Frames.UntilLive(() => SopGameProperty.Instance.SignedKey != key);
				Frames.UntilLive(() => BaseLoaded() && OnServer(u => Boot.Servers.State.SessionOf(u.UserId)) != null);

				Assert.StartsWith(TextHelper.GetText(34115), Toast());
				// Signing in through Google keeps the same platform id, records LoginType 2 and
				// reads as bound.
				Assert.Equal((id, "2", true), (SopGameProperty.Instance.JalvedorId, PlayerPrefs.GetString("LoginType"), AuthManager.Instance.IsBinded));
				Assert.Equal((long.Parse(id), long.Parse(id)), (PlatformIdOf(SopGameProperty.Instance.SignedKey), AuthManager.Instance.UserID));
			});
		}

		[Fact]
		public void ALostConnectionShowsTheReconnectPopupWhoseOkReloadsTheBase()
		{
			GameConnectPop popup = DropConnection();

			Assert.Equal((TextHelper.GetText(551), TextHelper.GetText(66)), (popup.labelContext.text, popup.labelButtonConfirm.text));
			// Close opens one forum page and leaves the notice up, so OK can still be pressed
			// afterwards.
			Assert.Contains("/forum/", OpenedUrls(popup.OnButtonClose).Single());
			Assert.True(popup.gameObject.activeSelf);
			popup.OnButtonOK();
			// This is checked right after OK, before any frame runs. The old buildings are already
			// gone, so the BaseLoaded wait below sees a fresh load.
			Assert.Equal(0, Buildings.GetBuildingTypeCount(1));
			Frames.UntilLive(BaseLoaded);

			Assert.False(popup.gameObject.activeSelf);
			Assert.NotNull(OnServer(u => Boot.Servers.State.SessionOf(u.UserId)));
		}

		[Fact]
		public void BackAsksToQuitAndCancelReturnsToTheReconnectNotice()
		{
			GameConnectPop popup = GameConnectManager.Instance.gameConnectPopup;

			// The reconnect notice is up (GameConnectManager.cs:188-189), then Back (168-172).
			popup.InitGameConnect();
			popup.InitGameExit();

			// Back turns the reconnect notice into a quit question with texts 7 and 1.
			Assert.Equal((GameMaintenanceType.AskingQuit, TextHelper.GetText(7), TextHelper.GetText(1)), (popup.pPopType, popup.labelContext.text, popup.labelButtonConfirm.text));
			popup.OnButtonClose();
			// Close returns the popup to the reconnect notice and keeps it visible, so the test
			// hides it itself.
			Assert.Equal((GameMaintenanceType.None, TextHelper.GetText(551), true), (popup.pPopType, popup.labelContext.text, popup.gameObject.activeSelf));
			NGUITools.SetActive(popup.gameObject, false);
		}

		[Fact]
		public void BackOnTheBaseAsksToQuitAgainOnceThePromptIsClosed()
		{
			// The second pass shows that closing the prompt lets Back open it again.
			for (int i = 0; i < 2; i++)
			{
				// GameConnectManager.cs:178: Back with no notice up.
				NotificationCenter.Instance.Notify(GameMenuManagerNotification.ANDROID_DEVICE_ESCAPE);
				PromptPopup prompt = Window<PromptPopup>();
				Assert.Equal(TextHelper.GetText(7), prompt.ContentsLabel.text);
				prompt.PopupFrame.OnCloseButton();
				// The test waits until the prompt is gone before pressing Back again, so
				// Window<PromptPopup> cannot return the old prompt.
				Frames.Until(() => Object.FindObjectOfType<PromptPopup>() == null);
			}
		}

		[Fact]
		public void MaintenanceHoldsThePlayerAtItsNotice()
		{
			bool ready = false;
			NotifyDelegate listener = () => ready = true;
			NotificationCenter.Instance.AddListener(SopManagerNotification.MSG_SOP_GAMEDATA_ISREADY, listener);
			GameConnectPop popup = Gate(("isMaintain", "1"), ("Message", "Back at noon"));

			Assert.Equal((GameMaintenanceType.Maintenance, "Back at noon"), (popup.pPopType, popup.labelMaintenanceContext.text));
			Assert.True(popup.pGameMaintenance.activeSelf);
			// OK only hides the maintenance notice; the gate shows it again.
			popup.OnButtonOK();
			Assert.False(popup.gameObject.activeSelf);
			Frames.Until(() => popup.gameObject.activeSelf, 60);
			Assert.Contains("/forum/", OpenedUrls(popup.OnButtonClose).Single());
			// Back during maintenance keeps the maintenance type instead of switching to the quit
			// question.
			popup.InitGameExit();
			Assert.Equal(GameMaintenanceType.Maintenance, popup.pPopType);
			NotificationCenter.Instance.RemoveListener(SopManagerNotification.MSG_SOP_GAMEDATA_ISREADY, listener);
			// The game data never became ready, so the player was held at the gate the whole time.
			Assert.False(ready);
			CloseGate(popup);
		}

		[Fact]
		public void AForcedUpdateSendsThePlayerToTheStore()
		{
			// 1.0.29 is above 1.0.28, the version the settings test shows for the client, so the
			// update is forced.
			GameConnectPop popup = Gate(("version", "1.0.29"), ("content", "New heroes"), ("url", "market://details?id=game"));

			Assert.Equal((GameMaintenanceType.Update, "New heroes"), (popup.pPopType, popup.labelMaintenanceContext.text));
			// With the exit hidden, the forced update offers no way past it. OK opens only the
			// given store address.
			Assert.False(popup.objectExit.activeSelf);
			Assert.Equal(new[] { "market://details?id=game" }, OpenedUrls(popup.OnButtonOK));
			popup.InitGameExit();
			Assert.Equal(GameMaintenanceType.Update, popup.pPopType);
			CloseGate(popup);
		}

		[Fact]
		public void AnOptionalUpdateOrABulletinLetsTheGameGoOnOnceClosed()
		{
			bool ready = false;
			NotifyDelegate listener = () => ready = true;
			NotificationCenter.Instance.AddListener(SopManagerNotification.MSG_SOP_GAMEDATA_ISREADY, listener);
			try
			{
				GameConnectPop popup = Gate(("version_prompt", "1.0.29"));
				Assert.Equal(GameMaintenanceType.UpdatePop, popup.pPopType);
				popup.OnButtonClose();
				// Closing the optional update hides it and lets the game data become ready.
				Assert.Equal((false, true), (popup.gameObject.activeSelf, ready));
				CloseGate(popup);

				// ready is cleared so the bulletin is judged on its own.
				ready = false;
				popup = Gate(("bulletin_content", " Double gold today "));
				// The bulletin text is shown without its surrounding spaces.
				Assert.Equal((GameMaintenanceType.Bulletin, "Double gold today"), (popup.pPopType, popup.labelMaintenanceContext.text));
				popup.OnButtonOK();
				Assert.Equal((false, true), (popup.gameObject.activeSelf, ready));
				CloseGate(popup);
			}
			finally
			{
				NotificationCenter.Instance.RemoveListener(SopManagerNotification.MSG_SOP_GAMEDATA_ISREADY, listener);
			}
		}

		[Fact]
		public void WithNoTouchTheScreenGoesBackToTheSystemSleepSetting()
		{
			// The timeout is set to never sleep first, so the wait can only pass through the idle
			// timer's change and not through a value already in place.
			Screen.sleepTimeout = SleepTimeout.NeverSleep;

			// GameConnectManager.cs:73: 180 s, less the system setting's value (-2).
			Frames.Until(() => Screen.sleepTimeout == SleepTimeout.SystemSetting, 30 * 190);
		}

		[Fact]
		public void TheSettingsShowThePlatformAccountAndTheVersion()
		{
			SettingSection settings = Settings();

			Assert.Equal(SopGameProperty.Instance.JalvedorId, settings.IGGIDLabel.text);
			// Text 34085 is formatted with the client's version, 1.0.28.
			Assert.Equal(string.Format(TextHelper.GetText(34085), "1.0.28"), settings.labelVersion.text);
			CloseWindows();
		}

		[Fact]
		public void MusicTurnedOffIsKeptAndShown()
		{
			SettingSection settings = Settings();

			// One click turns music off: the value is saved in PlayerPrefs and SettingServices,
			// and the button shows text 34088 in grey.
			settings.OnMusicClick();

			Assert.Equal(("Off", TextHelper.GetText(34088), true), (PlayerPrefs.GetString("Music"), settings.MusicLabel.text, settings.MusicButton.IsGrayscaled));
			Assert.False(SettingServices.Instance.isMusicOn);
			// A second click turns music back on, so the test ends where it started.
			settings.OnMusicClick();
			Assert.Equal(("On", TextHelper.GetText(34076), false), (PlayerPrefs.GetString("Music"), settings.MusicLabel.text, settings.MusicButton.IsGrayscaled));
			CloseWindows();
		}

		[Fact]
		public void SoundEffectsTurnedOffAreKept()
		{
			SettingSection settings = Settings();

			// Sound uses the same Off text and grey look as music, stored under its own key.
			settings.OnSoundClick();

			Assert.Equal(("Off", TextHelper.GetText(34088), true), (PlayerPrefs.GetString("Sound"), settings.SoundLabel.text, settings.SoundIcon.IsGrayscaled));
			settings.OnSoundClick();
			Assert.Equal(("On", false), (PlayerPrefs.GetString("Sound"), settings.SoundIcon.IsGrayscaled));
			CloseWindows();
		}

		[Fact]
		public void AChosenLanguageIsKeptAndItsTextsReloaded()
		{
			SettingSection settings = Settings();

			settings.OnLanguageClick();
			Window<SelectLanguageSection>().OnSelectIndonesian();
			Frames.Until(() => settings.FlagSprite.spriteName == "flag_indonesia");
			// Clicking music after the switch shows its label in the chosen language. This click
			// turns music off, and the later click turns it back on, so music ends on.
			settings.OnMusicClick();

			Assert.Equal((SettingServices.PREF_VALUE_INDONESIAN, "Mati"), (PlayerPrefs.GetString("Language"), settings.MusicLabel.text));
			settings.OnLanguageClick();
			Window<SelectLanguageSection>().OnSelectEnglish();
			// Switching back to English leaves the language as it was before the test.
			Frames.Until(() => settings.FlagSprite.spriteName == "flag_usa");
			settings.OnMusicClick();
			Assert.Equal((SettingServices.PREF_VALUE_ENGLISH, "On"), (PlayerPrefs.GetString("Language"), settings.MusicLabel.text));
			CloseWindows();
		}

		[Fact]
		public void TheSupportButtonsOpenThePlatformPagesSignedWithThePlayersKey()
		{
			SettingSection settings = Settings();

			List<string> urls = OpenedUrls(() =>
			{
				settings.OnFroumClick();
				settings.OnTermOfServerClick();
				settings.OnSendATicketClick();
				settings.OnPrivacyPolicyClick();
				settings.OnLiveSupportClick();
			});

			// Each URL is mapped to the first keyword it contains. The check therefore covers both
			// that each button opened a page and the order in which they opened.
			Assert.Equal(new[] { "forum", "agreement", "service", "privacy", "livechat" }, urls.Select(u => new[] { "forum", "agreement", "service", "privacy", "livechat" }.First(u.Contains)));
			string key = "signed_key=" + SopGameProperty.Instance.SignedKey;
			// The forum, ticket and live-support pages carry the player's signed key; live support
			// also carries the platform id.
			Assert.All(new[] { urls[0], urls[2], urls[4] }, u => Assert.Contains(key, u));
			Assert.Contains("uid=" + SopGameProperty.Instance.JalvedorId, urls[4]);
			CloseWindows();
		}
	}
}
