/*
 * Drives the booted game client through its chat, friends, ranking, gift box, achievement, event
 * and shop flows. Each test makes the same call a button or handler would, then waits frame by
 * frame with Frames.Until or Frames.UntilLive until the client shows the result. It then compares
 * the window's labels with the server's state, read under that state's lock or through OnServer.
 * Extra players are signed in on their own ServerLink so they can send or receive chat, and user
 * 9001 serves as the ranked rival. Anything a test changes that others depend on is put back
 * afterwards: mute, account binding, tutorial step, shield and platform events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JALVEDOR.CCMafia.Authentication;
using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.CCMafia.Config;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.CCMafia.Network;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.Tutorial;
using JALVEDOR.CCMafia.UI;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.SOP;
using JALVEDOR.UI;
using Server;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	/// <summary>The social, gift and shop jobs in the booted game: chat, friends, rankings, mail,
	/// the gift box, the daily award, achievements and the shop, each started by the call its
	/// button or handler makes.</summary>
	public class SocialJobTests : BootedGame, IDisposable
	{
		/// <summary>
		/// Static because xUnit builds a new instance of the class for every test, so an instance
		/// counter would hand out 9100 each time. Starting above 9001 keeps these players apart
		/// from the rival user the ranking and battle tests create.
		/// </summary>
		static long nextOtherUser = 9100;

		/// <summary>
		/// Runs before every test. A role is created only when the player has none yet, so after
		/// the first test this costs nothing. The wait ends once the player manager reports the
		/// role as valid.
		/// </summary>
		public SocialJobTests()
		{
			if (!PlayerManager.Instance.IsPlayerRoleValid)
			{
				// The role window's confirm (RoleSection.cs:89), as chat and rankings ask for a role.
				NotificationCenter.Instance.Notify<string>("JALVEDOR.NC.Manager.Player.CREATE_ROLE", "Tester");
				Frames.UntilLive(() => PlayerManager.Instance.IsPlayerRoleValid);
			}
		}

		/// <summary>Empties the world chat log, which other tests read from its first line.</summary>
		public void Dispose()
		{
			// Runs after every test. The chat tests find the newest world line at row 0, so a
			// leftover log would not break them, but the mute test waits on entry 0 of this log
			// being its own world line.
			DataCenter.Instance.GetData<ChatLogSharedData>(ChatLogSharedData.SHARED_DATA_WORLD).Data.ChatLog.Clear();
		}

		/// <summary>Another player, signed in on its own connection with a named role.</summary>
		static ServerLink OtherPlayer(out long pUserId)
		{
			// Post-increment: the first call yields 9100 and the next 9101, so no two extra
			// players in one run share an id.
			pUserId = nextOtherUser++;
			// The base is loaded before the name is set, so the server already holds the user's
			// entry when it is indexed below.
			ServerLink link = ServerLink.SignIn(Boot.Servers, pUserId);
			link.LoadBase(pUserId);
			lock (Boot.Servers.State)
			{
				// The name written here is what the tests later expect in the friend row, the info
				// box and the confirm window.
				Boot.Servers.State.Users[pUserId].Name = "Other" + pUserId;
			}
			return link;
		}

		static MSG_REQUEST_CHAT Chat(int pType, long pTo, string pText)
		{
			// Builds a raw chat request. The tests pass type 1 with the receiver's id for a
			// private line, and type 0 with id 0 for a world line.
			MSG_REQUEST_CHAT chat = MsgFactory.Create<MSG_REQUEST_CHAT>();
			chat.Type = (byte)pType;
			chat.ObjUserId = pTo;
			// The UTF-8 bytes are copied into the fixed Content buffer from index 0. Text longer
			// than that buffer makes CopyTo throw ArgumentException instead of being cut short.
			System.Text.Encoding.UTF8.GetBytes(pText).CopyTo(chat.Content, 0);
			return chat;
		}

		/// <summary>MainMenu's chat button (MainMenu.cs:336), until the world tab shows its rows.</summary>
		static ChatSection OpenChat()
		{
			MainMenu.Instance.OnChatButtonPress();
			ChatSection chat = null;
			// The section is captured inside the predicate, so the instance found on the final
			// check is the one returned. The wait lasts until the world tab has its 16 rows built.
			Frames.Until(() => (chat = Object.FindObjectOfType<ChatSection>()) != null && Object.FindObjectOfType<WorldChatTab>() != null
				&& Object.FindObjectOfType<WorldChatTab>().Items.Count == 16);
			return chat;
		}

		#region Chat and friends

		[Fact]
		public void AWorldChatLineSentFromTheWindowShowsInItsRowsAndTheSendWaitsItsCooldown()
		{
			ChatSection chat = OpenChat();
			WorldChatTab world = Object.FindObjectOfType<WorldChatTab>();
			// Picks the second canned line of the popup list, the same as the player choosing it
			// before pressing send.
			world.chatList.value = world.chatList.items[1];
			world.OnSendClick();
			// The newest line is drawn in row 0, so the test waits until that row carries the
			// chosen text.
			Frames.UntilLive(() => world.Items[0].ChatData != null && world.Items[0].ChatData.Message == world.chatList.items[1]);

			Assert.Equal(world.chatList.items[1], world.Items[0].TextLabel.text);
			// The server keeps the content as bytes; CString turns the last world line back into a
			// string for the comparison.
			Assert.Equal(world.chatList.items[1], GameServers.CString(OnServer(u => Boot.Servers.State.WorldChat.Last().Content)));
			Assert.False(world.sendButton.enabled);
			// Right after sending, the button stays disabled. It is enabled again within 15 * 30 +
			// 1 = 451 frames.
			Frames.Run(15 * 30 + 1);
			Assert.True(world.sendButton.enabled);
			Close(chat);
		}

		[Fact]
		public void APrivateLineReachesTheOtherPlayerAndTheirAnswerShowsInThePrivateTab()
		{
			long other;
			using (ServerLink link = OtherPlayer(out other))
			{
				ChatSection chat = OpenChat();
				// The friend row's or the info box's private-chat button (FriendsTab.cs:80, ChatUserInfo.cs:77).
				chat.OnBeginPrivateChat(other, "Other" + other);
				PrivateChatTab whisper = Object.FindObjectOfType<PrivateChatTab>();
				Frames.Until(() => whisper.gameObject.activeSelf && whisper.Items.Count == 16);
				whisper.inputLabel.value = "psst";
				whisper.OnSendClick();

				// Blocks until the other player's connection receives a chat response, then checks
				// both the sender's id and the text as one tuple.
				MSG_RESPONSE_CHAT received = link.Next<MSG_RESPONSE_CHAT>();
				Assert.Equal((AuthManager.Instance.UserID, "psst"), (received.UserId, GameServers.CString(received.Content)));
				// One frame lets the private tab draw its own sent line.
				Frames.Run(1);
				Assert.Equal("psst", whisper.Items[0].TextLabel.text);
				Assert.False(whisper.sendButton.enabled);

				// The other player answers with a private line addressed to this player's id.
				link.Send(Chat(1, AuthManager.Instance.UserID, "hi back"));
				Frames.UntilLive(() => whisper.Items[0].ChatData.Message == "hi back");
				Assert.Equal(("hi back", other), (whisper.Items[0].TextLabel.text, whisper.Items[0].ChatData.UserId));
				// The private send's wait is shorter than the world one: 4 * 30 + 1 = 121 frames.
				Frames.Run(4 * 30 + 1);
				Assert.True(whisper.sendButton.enabled);
				Close(chat);
			}
		}

		[Fact]
		public void AMutedPlayersLaterLinesAreDropped()
		{
			long other;
			using (ServerLink link = OtherPlayer(out other))
			{
				ChatSection chat = OpenChat();
				// Opens the private tab directly, so no chat partner is chosen and the incoming
				// line fills row 0.
				chat.OnPrivateMode();
				PrivateChatTab whisper = Object.FindObjectOfType<PrivateChatTab>();
				Frames.Until(() => whisper.Items.Count == 16);
				link.Send(Chat(1, AuthManager.Instance.UserID, "first"));
				Frames.UntilLive(() => whisper.Items[0].ChatData != null && whisper.Items[0].ChatData.Message == "first");

				// Mutes the sender from the row that shows their first line.
				whisper.Items[0].OnMuteClick();
				Frames.Run(1);
				Assert.True(whisper.Items[0].muteOnSprite.gameObject.activeSelf);
				link.Send(Chat(1, AuthManager.Instance.UserID, "second"));
				// The world line goes out after the muted one on the same connection. Seeing it
				// arrive proves that the private line sent before it had its chance to reach the
				// client.
				link.Send(Chat(0, 0, "world"));
				link.Drain();
				ChatLogSharedData worldLog = DataCenter.Instance.GetData<ChatLogSharedData>(ChatLogSharedData.SHARED_DATA_WORLD).Data;
				NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Chat.CHAT_POLL");
				// Waits until the polled world log shows that world line as its newest entry.
				Frames.UntilLive(() => worldLog.ChatLog.Length > 0 && worldLog.ChatLog.GetItem(0).Message == "world");
				// Row 0 still showing "first" is the proof that the muted line was dropped.
				Assert.Equal("first", whisper.Items[0].ChatData.Message);

				// Unmuted again, for the tests that follow.
				whisper.Items[0].OnMuteClick();
				Close(chat);
			}
		}

		[Fact]
		public void APlayerFromTheWorldChatIsAddedAsAFriendShownOnline()
		{
			long other;
			using (ServerLink link = OtherPlayer(out other))
			{
				// Sent and drained before the window opens, so the line is already in the world
				// log when the tab draws its rows.
				link.Send(Chat(0, 0, "anyone?"));
				link.Drain();
				ChatSection chat = OpenChat();
				WorldChatTab world = Object.FindObjectOfType<WorldChatTab>();
				Frames.UntilLive(() => world.Items[0].ChatData != null && world.Items[0].ChatData.UserId == other);

				world.Items[0].OnClick();
				ChatUserInfo info = Object.FindObjectOfType<ChatUserInfo>();
				Assert.Equal("Other" + other, info.NameLabel.text);
				// The grayed private-message button is taken as the sign that the info box has not
				// yet heard the player's state. The add is pressed only after it turns to color.
				Frames.UntilLive(() => !info.priavteMessageButton.GetComponent<UISprite>().IsGrayscaled);
				info.OnAddFriend_NGUI();
				FriendsTab friends = Object.FindObjectOfType<FriendsTab>();
				Frames.UntilLive(() => Row(friends, other) != null);
				Assert.Equal("Other" + other, Row(friends, other).nameLabel.text);
				// The friend must also appear in the server's own list, not only in the client's
				// rows.
				Assert.Contains(other, OnServer(u => u.Friends.ToList()));
				// The tab asks for the friends' states each time it shows (FriendsTab.cs:59).
				chat.OnWorldMode();
				chat.OnFriendsMode();
				// ChatEnabled turns true once the refreshed states show the friend online.
				Frames.UntilLive(() => Row(friends, other).ChatEnabled);
				Close(chat);
			}
		}

		[Fact]
		public void AFriendGoneOfflineCannotBeWhisperedAndARemovedFriendLeavesTheList()
		{
			long other;
			ChatSection chat;
			FriendsTab friends;
			using (ServerLink link = OtherPlayer(out other))
			{
				// Adds the friend through the chat manager's notification, skipping the info box,
				// and waits for the client's friend data to hold them.
				NotificationCenter.Instance.Notify<FriendData>("JALVEDOR.NC.Manager.Chat.CHAT_AddFriend", new FriendData { Id = other, Name = "Other" + other });
				Frames.UntilLive(() => DataCenter.Instance.GetData<ChatFriendSharedData>(ChatFriendSharedData.SHARED_DATA).Data.IsFriend(other));
				chat = OpenChat();
				chat.OnFriendsMode();
				friends = Object.FindObjectOfType<FriendsTab>();
				Frames.UntilLive(() => Row(friends, other) != null && Row(friends, other).ChatEnabled);
			}
			// Leaving the using block disposes the other player's link; the server must drop their
			// session before the offline state can be shown.
			Frames.UntilLive(() => Boot.Servers.State.SessionOf(other) == null);
			// The world tab's toggle, then the friends tab's again (ChatSection.cs:68,84).
			chat.OnWorldMode();
			chat.OnFriendsMode();
			Frames.UntilLive(() => !Row(friends, other).ChatEnabled);

			Row(friends, other).OnRemove_NGUI();
			RemoveFriendConfirm confirm = Object.FindObjectOfType<RemoveFriendConfirm>();
			Assert.Equal("Other" + other, confirm.NameLabel.text);
			// The confirm window names the friend; its remove button sends the request, and the
			// test then waits for the server's list to lose the id.
			confirm.OnRemove_NGUI();
			Frames.UntilLive(() => !OnServer(u => u.Friends.Contains(other)));
			Assert.Null(Row(friends, other));
			Close(chat);
		}

		static FriendItem Row(FriendsTab pTab, long pId)
		{
			// Only active rows count, so a hidden row left holding an old id is not found. Returns
			// null when no active row has the id, which the removal test asserts.
			return pTab.GetComponentsInChildren<FriendItem>().FirstOrDefault(f => f.gameObject.activeSelf && f.FriendId == pId);
		}

		#endregion

		#region Rankings and mail

		/// <summary>MainMenu's ranking button (MainMenu.cs:353), until the page's rows are drawn.</summary>
		static RankingSection OpenRanking()
		{
			lock (Boot.Servers.State)
			{
				// Makes sure a second named player exists, so the list has someone other than this
				// player and the attack test has a row to pick.
				Boot.Servers.State.GetOrCreateUser(9001).Name = "Ranked";
			}
			MainMenu.Instance.OnRankingButtonPress();
			Frames.UntilLive(() => RankingSection.Instance != null && RankingSection.Instance.pUIGridRanking.GetComponentsInChildren<RankingItem>().Length > 0);
			return RankingSection.Instance;
		}

		/// <summary>The windows' back button (WindowManager.PopAllDialogs), until the window is gone.</summary>
		static void Close(Object pWindow)
		{
			WindowManager.Instance.PopAllDialogs();
			Frames.Until(() => pWindow == null);
		}

		[Fact]
		public void TheRankingListsThePlayersByMightWithThePlayersOwnPlace()
		{
			RankingSection ranking = OpenRanking();

			UserState[] ranked;
			lock (Boot.Servers.State)
			{
				// The expected order is might descending, with ties broken by ascending user id.
				// It is computed under the lock so the user set does not change mid-sort.
				ranked = Boot.Servers.State.Users.Values.OrderByDescending(u => Boot.Servers.State.Might(u)).ThenBy(u => u.UserId).ToArray();
			}
			RankingItem[] rows = ranking.pUIGridRanking.GetComponentsInChildren<RankingItem>();
			// Only the first page is drawn, which holds 10 rows.
			Assert.Equal(ranked.Take(10).Select(u => u.Name), rows.Select(r => r.NameLabel.text));
			Assert.Equal(ranked.Take(10).Select(u => Boot.Servers.State.Might(u).ToString()), rows.Select(r => r.BattlePowerLabel.text));
			// FindIndex is zero-based, so the shown place is one higher. Index 0 is shown as "1".
			int own = Array.FindIndex(ranked, u => u.UserId == AuthManager.Instance.UserID);
			Assert.Equal((own + 1).ToString(), ranking.labelPlayerRankingID.text);
			// Rounds the page count up: 11 players give (11 + 9) / 10 = 2 pages, and 10 players
			// give exactly 1.
			Assert.Equal(TextHelper.GetDividedText(1, (ranked.Length + 9) / 10), ranking.labelPage.text);
			Assert.True(ranking.pUIGridRanking.gameObject.activeInHierarchy);
			Close(ranking);
		}

		[Fact]
		public void TheArenaTabRanksThePlayersByHonorInItsOwnList()
		{
			RankingSection ranking = OpenRanking();
			// The arena tab's button (RankingSection.cs:387).
			ranking.OnButtonArena();
			Frames.UntilLive(() => ranking.pUIGridArena.GetComponentsInChildren<RankingItem>().Length > 0);

			string[] ranked;
			lock (Boot.Servers.State)
			{
				// The arena list sorts by honor with the same id tiebreak, keeping only the first
				// 10 names.
				ranked = Boot.Servers.State.Users.Values.OrderByDescending(u => u.Honor).ThenBy(u => u.UserId).Take(10).Select(u => u.Name).ToArray();
			}
			RankingItem[] rows = ranking.pUIGridArena.GetComponentsInChildren<RankingItem>();
			Assert.Equal(ranked, rows.Select(r => r.NameLabel.text));
			Assert.Equal("1", rows[0].RankingIDLabel.text);
			// Switching tabs must hide the might grid, so the two lists never show at once.
			Assert.False(ranking.pUIGridRanking.gameObject.activeInHierarchy);
			Close(ranking);
		}

		[Fact]
		public void AttackingARankedPlayerAsksForFightersFirstThenWarnsThatTheOwnShieldIsLost()
		{
			// A shield for the next hour, as a bought one sets it (PlayerManager.cs:305).
			int shield = Player.ProtectTimeStamp;
			// The old stamp is kept in shield and written back after the check; the new one is the
			// current second plus 3600.
			Player.ProtectTimeStamp = JALVEDOR.Time.GetCurrentTimeStampSec() + 3600;
			RankingSection ranking = OpenRanking();
			// Picks the first row that is not this player's own, since attacking oneself is no
			// case here.
			RankingItem row = ranking.pUIGridRanking.GetComponentsInChildren<RankingItem>().First(r => r.Data.UserId != AuthManager.Instance.UserID);

			row.OnButtonAttackGetClick();
			PromptPopup prompt = Window<PromptPopup>();

			// RankingSection.cs:301-308: without fighters the attack asks for them; with them, the shield's loss is told.
			Assert.Equal(UIUtil.DoesPlayerHaveFighters() ? "Attacking now ends your shield. Attack anyway?" : "You need soldiers or heroes to attack.", prompt.ContentsLabel.text);
			// Neither prompt may start a battle on the server.
			Assert.Null(OnServer(u => u.Battle));
			Player.ProtectTimeStamp = shield;
			Close(ranking);
			// The attack declined, the ranking is not to reopen on the next return to the base.
			NotificationCenter.Instance.Notify<Action>("JALVEDOR.NC.Context.GameScene.SAVED_MENU_STATE", null);
		}

		#endregion

		#region Gift box, events, daily award and achievements

		/// <summary>MainMenu's gift box button (MainMenu.cs:373), until its rows are drawn.</summary>
		static GiftBoxSection OpenGiftBox()
		{
			MainMenu.Instance.OnGiftBoxButtonPress();
			GiftBoxSection box = null;
			// Waits until the section exists and at least one of its rows has been built.
			Frames.Until(() => (box = Object.FindObjectOfType<GiftBoxSection>()) != null && Object.FindObjectOfType<GiftBoxItem>() != null);
			return box;
		}

		static GiftBoxItem GiftRow(GiftBoxSection pBox, int pId)
		{
			return (GiftBoxItem)pBox.pHashtableObject[pId];
		}

		/// <summary>The attacks-won task (Achievement.xml).</summary>
		const int ATTACKS = (int)AchievementTaskId.OutAttackWin;

		static GiftBoxData Gifts
		{
			// Read anew on every access, so waits always see the client's current gift data.
			get { return DataCenter.Instance.GetData<GiftBoxData>(GiftBoxData.GIFT_BOX_DATA_ID).Data; }
		}

		[Fact]
		public void TheDailyLoginCashRewardIsMarkedDoneThenPaysItsGems()
		{
			// Clearing the server's flag word makes the login reward unclaimed again, whatever
			// earlier tests did.
			OnServer(u => u.CashRewardInfo = 0);
			GiftBoxSection box = OpenGiftBox();
			int id = (int)JALVEDOR.CCMafia.Config.ItemProductId.Login;
			GiftBoxItem login = GiftRow(box, id);
			Assert.Equal(TextHelper.GetText(36001), login.lableTitle.text);
			int gems = Player.Gems;

			// The first press only marks the task done, which turns it to UnClaimed and enables
			// the reward button. The second press claims it.
			login.ButtonGetClick();
			Frames.UntilLive(() => Gifts.GetCashRewardSharedDataById(id).Status == GiftBoxDataStatus.UnClaimed);
			Assert.True(login.ButtonReward.isEnabled);
			login.ButtonGetClick();
			Frames.UntilLive(() => Gifts.GetCashRewardSharedDataById(id).Status == GiftBoxDataStatus.Claimed && Player.Gems != gems);

			// CashReward.xml: the daily login pays 10 gems.
			Assert.Equal(gems + 10, Player.Gems);
			Assert.True(login.objectCompletely.activeSelf);
			// Since the word started at zero, an exact match shows that only this reward's flags
			// were set.
			Assert.Equal((0x20002u, gems + 10), OnServer(u => (u.CashRewardInfo, u.Gems)));
			Close(box);
		}

		[Fact]
		public void TheFiveStarRewardShownPastAMightOf500PaysOnceTheGameIsRated()
		{
			int id = (int)ItemProductId.FiveStar;
			// A might of 500 shows the entry (GiftBoxManager.cs:173): the server tells the might of a grown army.
			lock (Boot.Servers.State)
			{
				UserState me = Boot.Servers.State.Users[AuthManager.Instance.UserID];
				// First throws if the player has no barrack, which every base here is expected to
				// have.
				Dictionary<int, int> army = me.Buildings.First(b => b.BuildingId == (int)BuildingDataBag.BuildingType.Barrack).Soldiers;
				army[2] = 500;
				// With 500 soldiers of type 2 added, the server works out the might anew and tells
				// the client. The soldiers are then taken out again.
				Boot.Servers.Game.Money(me, MoneyType.Might);
				army.Remove(2);
			}
			// The entry only shows past a might of 500, so the box is opened after the client has
			// the new value.
			Frames.UntilLive(() => Player.Might >= 500);
			GiftBoxSection box = OpenGiftBox();
			GiftBoxItem rate = GiftRow(box, id);
			Assert.Equal(TextHelper.GetText(36002), rate.lableTitle.text);
			int gems = Player.Gems;

			// The press asks the player to rate the game (SopManager.RateApplication); the player rates it,
			// and the plugin says so to its receiver (SopMessageNotification.RateGooglePlayApplicationSucceeded).
			rate.ButtonGetClick();
			Frames.Run(2);
			// Unity's SendMessage calls the named method on the components of the object called
			// "PushNotification". This acts as the plugin's report that the rating succeeded.
			UnityEngine.GameObject.Find("PushNotification").SendMessage("RateGooglePlayApplicationSucceeded", "true");
			Frames.UntilLive(() => Gifts.GetCashRewardSharedDataById(id).Status == GiftBoxDataStatus.UnClaimed);
			rate.ButtonGetClick();
			Frames.UntilLive(() => Player.Gems != gems);

			// CashReward.xml: the five-star reward pays 20 gems.
			Assert.Equal(gems + 20, Player.Gems);
			// Masking keeps only this reward's bits. Comparing the result with the mask itself
			// means both bits are set, regardless of what other rewards marked.
			Assert.Equal((0x40004u, gems + 20), OnServer(u => (u.CashRewardInfo & 0x40004u, u.Gems)));
			Close(box);
		}

		[Fact]
		public void TheLinkGoogleRewardPaysOnceTheChosenAccountIsBound()
		{
			int id = (int)ItemProductId.GoogleAccountId;
			GiftBoxSection box = OpenGiftBox();
			GiftBoxItem link = GiftRow(box, id);
			int gems = Player.Gems;
			// The finally block undoes the binding even when an assertion fails, since a bound
			// account would change how later sign-ins go.
			try
			{
				// The press shows the device's accounts (SopManager.ShowGoogleAccount); the player picks one,
				// and the plugin's binding sign-in says so to its receiver (SopMessageNotification.cs:45).
				link.ButtonGetClick();
				Frames.Run(2);
				UnityEngine.GameObject.Find("PushNotification").SendMessage("GooglePlayBindingLoginSucceeded", "linked@example.com");
				Frames.UntilLive(() => Gifts.GetCashRewardSharedDataById(id).Status == GiftBoxDataStatus.UnClaimed);
				link.ButtonGetClick();
				Frames.UntilLive(() => Player.Gems != gems);

				// CashReward.xml: linking a Google account pays 20 gems.
				Assert.True(AuthManager.Instance.IsBinded);
				Assert.Equal(gems + 20, Player.Gems);
				Assert.Equal((0x200020u, gems + 20), OnServer(u => (u.CashRewardInfo & 0x200020u, u.Gems)));
			}
			finally
			{
				// Unbound again, on the client and the platform, for the sign-in tests (SopLoginAndBindHelper.cs:256-257, 294).
				foreach ((string Field, object Value) unbound in new (string, object)[] { ("pBinded", "0"), ("pThirdPartAccountBinded", false) })
				{
					// Writes the helper's private fields by reflection. If a field name no longer
					// exists, GetField returns null and the call throws instead of leaving the
					// binding in place.
					typeof(SopLoginAndBindHelper).GetField(unbound.Field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(SopLoginAndBindHelper.Instance, unbound.Value);
				}
				UnityEngine.PlayerPrefs.DeleteKey("Bind");
				lock (Boot.Servers.State)
				{
					// Removes the server's binding, keyed by the platform prefix and the account,
					// so the same account can be bound again.
					Boot.Servers.Accounts.Bindings.Remove(PlatformServer.GOOGLE + ":linked@example.com");
				}
				Close(box);
			}
		}

		[Fact]
		public void AWonAttackCompletesTheAttackTaskWhoseRewardIsClaimedFromTheGiftBox()
		{
			// The badge is found before the battle, so the wait below watches its label change.
			AwailableReward badge = Object.FindObjectOfType<AwailableReward>();
			UserState rival;
			lock (Boot.Servers.State)
			{
				rival = Boot.Servers.State.GetOrCreateUser(9001);
				UserState me = Boot.Servers.State.Users[AuthManager.Instance.UserID];
				// Progress is one short of the first level's five wins, so the single battle below
				// completes the task.
				me.Achievements[ATTACKS] = new AchievementTask { TaskId = ATTACKS, Num = 4 };
				Boot.Servers.Game.OnBattleFinished(me, rival, 1);
			}
			// The HUD's gift box badge counts the task to claim.
			Frames.UntilLive(() => badge.labelNumber.text == "1");
			Assert.True(badge.pObjectBackground.activeSelf);
			GiftBoxSection box = OpenGiftBox();
			GiftBoxItem task = GiftRow(box, ATTACKS);
			Frames.UntilLive(() => task.ButtonReward.isEnabled);
			// At level 0 the row shows its first level: five attacks won, the target scaled by might (GiftBoxManager.cs:208).
			Assert.Equal(TextHelper.GetText(37101), task.lableTitle.text);
			// The second argument is five times the player's might, formatted with group
			// separators by "N0". A might of 1234 becomes "6,170" under an English culture.
			Assert.Equal(TextHelper.GetDividedText(5, (5 * Player.Might).ToString("N0")), task.labelCompletelyLabel.text);
			int gold = Player.Gold;

			task.ButtonGetClick();
			// The claim is done once the gold has changed and the badge has no task left to count.
			Frames.UntilLive(() => Player.Gold != gold && !badge.pObjectBackground.activeSelf);

			// Achievement.xml: five attacks won pay 500 gold; then twenty are asked for.
			Assert.Equal(gold + 500, Player.Gold);
			Assert.Equal(TextHelper.GetText(37102), task.lableTitle.text);
			Assert.False(task.ButtonReward.isEnabled);
			// After the claim the task is at level 1 with its completion flag cleared, ready for
			// the next target.
			Assert.Equal((1, 0), OnServer(u => (u.Achievements[ATTACKS].LevelId, (int)u.Achievements[ATTACKS].CompleteFlag)));
			Close(box);
		}

		[Fact]
		public void AWinOverTheMightiestPlayerCompletesTheRivalTaskWhoseClaimGivesItsHero()
		{
			// The claim needs a built altar and a free hero slot (GiftBoxManager.cs:500-514): the heroes held are
			// fed to the first (HeroConsumeSection.cs:313).
			if (Buildings.GetFirstBuildingOfType(BuildingDataBag.BuildingType.HeroAltar) == null)
			{
				// The server's user is given 500 gold for the building; advancing the clock by 30
				// finishes it, and the client then sees level 0.
				PlayerBuildingEntity altar = Place(BuildingDataBag.BuildingType.HeroAltar, u => u.Gold += 500);
				Boot.Servers.AdvanceClock(30);
				Frames.UntilLive(() => altar.Level == 0);
			}
			int[] held = Heroes.GetHeroMap().Keys.ToArray();
			// Keeps the first hero and feeds all the others to it in batches of five. With eight
			// heroes, seven are fed as a batch of 5 and then one of 2.
			foreach (int[] foods in held.Skip(1).Chunk(5))
			{
				// Each batch is padded with zeros to exactly five ids, and its real length is sent
				// alongside. The batch of 2 goes out as [a, b, 0, 0, 0] with count 2.
				NotificationCenter.Instance.Notify<int, int[], int>(JALVEDOR.NC.Manager.HeroManagerNotification.HERO_REQUEST_CONSUME_HERO, held[0], foods.Concat(new int[5]).Take(5).ToArray(), foods.Length);
			}
			Frames.UntilLive(() => Heroes.GetHeroCount() <= 1);
			int honor = Player.Honor;
			lock (Boot.Servers.State)
			{
				UserState rival = Boot.Servers.State.GetOrCreateUser(9001);
				Dictionary<int, int> army = rival.Buildings.First(b => b.BuildingId == (int)BuildingDataBag.BuildingType.Barrack).Soldiers;
				// A million soldiers make the rival the mightiest player for this battle. They are
				// removed right after, so the rival is ordinary again.
				army[1] = 1000000;
				Boot.Servers.Game.OnBattleFinished(Boot.Servers.State.Users[AuthManager.Instance.UserID], rival, 1);
				army.Remove(1);
			}
			GiftBoxSection box = OpenGiftBox();
			GiftBoxItem task = GiftRow(box, (int)AchievementTaskId.OutAttackWinRivalNo1);
			Frames.UntilLive(() => task.ButtonReward.isEnabled);

			task.ButtonGetClick();
			// The new hero is told apart as the one whose server index was not among the heroes
			// held before.
			Frames.UntilLive(() => Heroes.GetHeroMap().Values.Any(h => !held.Contains(h.ServerIndexId)) && Player.Honor != honor);

			// Achievement.xml: the rival task gives the boss (hero 441) and 10 honor.
			Assert.Equal(441, Heroes.GetHeroMap().Values.Single(h => !held.Contains(h.ServerIndexId)).HeroID);
			Assert.Equal(honor + 10, Player.Honor);
			// The server must also hold exactly one such new hero 441, and the honor the client
			// shows.
			Assert.Equal((1, honor + 10), OnServer(u => (u.Heroes.Count(h => h.HeroId == 441 && !held.Contains(h.IndexId)), u.Honor)));
			Close(box);
		}

		[Fact]
		public void TheAchievementMirrorFollowsTheServerAndItsClaimPaysTheLevelsHonor()
		{
			AchievementSharedData achievements = DataCenter.Instance.GetData<AchievementSharedData>(AchievementSharedData.SHARED_DATA).Data;
			lock (Boot.Servers.State)
			{
				UserState me = Boot.Servers.State.Users[AuthManager.Instance.UserID];
				// Starts the task at level 1, one win short of 20, so the battle finishes it.
				me.Achievements[ATTACKS] = new AchievementTask { TaskId = ATTACKS, LevelId = 1, Num = 19 };
				Boot.Servers.Game.OnBattleFinished(me, Boot.Servers.State.GetOrCreateUser(9001), 2);
			}
			Frames.UntilLive(() => achievements.GetAchievementInfo(ATTACKS).isCompleted);
			// The client's mirror must follow the server: level 2 with 20 wins recorded.
			Assert.Equal((2, 20u), (achievements.GetAchievementInfo(ATTACKS).Level, achievements.GetAchievementInfo(ATTACKS).progressAmount));
			int honor = Player.Honor;

			// The achievement manager's claim (AchievementManager.cs:32).
			NotificationCenter.Instance.Notify<int>("JALVEDOR.NC.Manager.Achievement.ACHIEVEMENT_GAIN_REWARD", ATTACKS);
			Frames.UntilLive(() => achievements.GetAchievementInfo(ATTACKS).isGained);

			// Achievement.xml: the last level pays 20 honor.
			Frames.UntilLive(() => Player.Honor == honor + 20);
			Assert.Equal(honor + 20, OnServer(u => u.Honor));
		}

		[Fact]
		public void TheDailyAwardPaysTheDaysGemsOnceADay()
		{
			// Setting the day to -1 marks today's award as not yet taken.
			OnServer(u => u.DailyAwardDay = -1);
			int gems = Player.Gems;
			// DailyLoginManager.cs:75, the award's public request.
			DailyLoginManager.Instance.RequestGainDailyAward();
			Frames.UntilLive(() => DailyLoginManager.Instance.CurDayLoginGainAwardFlag == 1 && Player.Gems != gems);

			// CashReward.xml: the daily login pays 10 gems.
			Assert.Equal((OnServer(u => u.ContinueLoginDay), gems + 10), (DailyLoginManager.Instance.ContinueLoginDay, Player.Gems));
			// A second request on the same day sets the flag to 0 and pays nothing, which the
			// unchanged gems on both sides confirm.
			DailyLoginManager.Instance.RequestGainDailyAward();
			Frames.UntilLive(() => DailyLoginManager.Instance.CurDayLoginGainAwardFlag == 0);
			Assert.Equal((gems + 10, gems + 10), (Player.Gems, OnServer(u => u.Gems)));
		}

		[Fact]
		public void TheFreeGoldOfferWallGrantsNothing()
		{
			GiftBoxSection box = OpenGiftBox();
			int gems = Player.Gems;
			// The gift box's free-gold button (GiftBoxSection.cs:157).
			box.ButtonFreeGetClick();
			// Thirty frames give any grant time to arrive before the unchanged balances are
			// checked.
			Frames.Run(30);

			Assert.Equal(gems, Player.Gems);
			Assert.Equal(gems, OnServer(u => u.Gems));
			Close(box);
		}

		/// <summary>Reads the platform's event config again, as the sign-in does
		/// (SopLoginAndBindHelper.cs:176-177), until the carnival is pOpen.</summary>
		static void FetchEvents(bool pOpen)
		{
			// A fresh manager reads the platform's events, and the wait ends when the carnival's
			// open flag matches pOpen.
			new SopEventCarnivalManager().InitData(SopLoginAndBindHelper.Instance);
			Frames.UntilLive(() => SopGameProperty.Instance.IsEventCarnivalOpen == pOpen);
		}

		[Fact]
		public void TheMoreEventsEntryOpensThePlatformsEventsWhoseRowsOpenTheStashAndTheirPage()
		{
			lock (Boot.Servers.State)
			{
				// Two events with task ids "1" and "2". The test expects row 0 to lead to the shop
				// and row 1 to a web page.
				foreach (string task in new[] { "1", "2" })
				{
					Boot.Servers.Platform.Events.Add(new Dictionary<string, string> { { "Name", "Event " + task }, { "Comment", "Come and play" },
						{ "Time", "All week" }, { "RewardComment", "100 gems" }, { "TaskID", task }, { "ImageIcon", "1" }, { "SmallIcon", "1" },
						{ "Url", "http://events.example/" + task }, { "Remark", string.Empty } });
				}
			}
			// A player with no tutorial step running (EventCarnivalSection.cs:48).
			FieldInfo step = typeof(TutorialManager).GetField("currentStep", BindingFlags.NonPublic | BindingFlags.Instance);
			// The running step is kept and written back in the finally block, so the tutorial
			// resumes where it was.
			object running = step.GetValue(TutorialManager.Instance);
			step.SetValue(TutorialManager.Instance, -1);
			try
			{
				FetchEvents(true);
				GiftBoxSection box = OpenGiftBox();
				// The gift box's "more events" entry (GiftBoxItem.cs:34).
				NotificationCenter.Instance.Notify<int>("JALVEDOR.NC.Manager.GiftBox.GIFTBOX_REQUEST_REWARD", (int)JALVEDOR.CCMafia.Config.ItemProductId.Facebook);
				EventCarnivalItem[] rows = null;
				// The gift box closes as the event window opens; a destroyed Unity object compares
				// equal to null.
				Frames.Until(() => box == null && EventCarnivalSection.Instance != null && (rows = EventCarnivalSection.Instance.GetComponentsInChildren<EventCarnivalItem>()).Length == 2);
				Assert.Equal(new[] { "Event 1", "Event 2" }, rows.Select(r => r.labelTitle.text));
				Assert.Equal(new[] { TextHelper.GetText(1878), TextHelper.GetText(1879) }, rows.Select(r => r.labelButtonComment.text));
				Assert.Equal(TextHelper.GetText(1875), rows[0].labelEventType.text);

				// The web row's button: its page with the player's key, under the event title.
				WebViewSection page = null;
				List<string> urls = OpenedUrls(() =>
				{
					rows[1].ButtonGetClick();
					Frames.Until(() => (page = Object.FindObjectOfType<WebViewSection>()) != null);
				});
				// The page opened must be the event's address with the player's signed key
				// appended as a query.
				Assert.Equal(new[] { "http://events.example/2?signed_key=" + SopGameProperty.Instance.SignedKey }, urls);
				Assert.Equal(TextHelper.GetText(1880), page.TitleName);
				// Closes only the web page, leaving the event window for the shop row.
				WindowManager.Instance.PopDialog();
				Frames.Until(() => page == null);

				// The shop row's button: the shop at its stash.
				rows[0].ButtonGetClick();
				ShopSection shop = null;
				Frames.UntilLive(() => (shop = Object.FindObjectOfType<ShopSection>()) != null && shop.ItemRoot.GetComponentsInChildren<ShopPromotionItem>().Length > 0);
				Close(shop);
			}
			finally
			{
				step.SetValue(TutorialManager.Instance, running);
				lock (Boot.Servers.State)
				{
					// With the events cleared, the fetch below waits until the carnival reports
					// closed again.
					Boot.Servers.Platform.Events.Clear();
				}
				FetchEvents(false);
			}
		}

		#endregion

		#region Shop

		[Fact]
		public void AShopCategoryListsItsBuildingsWithTheirPrices()
		{
			ShopSection shop = ShopCategory(ShopSection.ShopCatagoryType.Defence);

			// The rows must list the category's buildings in the order the shop data gives, each
			// by its text name.
			int[] ids = GameData.Instance.ShopData.getBuildingCatagoryBuildingIDS((int)ShopSection.ShopCatagoryType.Defence);
			ShopItem[] rows = shop.ItemRoot.GetComponentsInChildren<ShopItem>();
			// A single category shows its items, not the choice menu.
			Assert.False(shop.ChoiceMenuGameObject.activeSelf);
			Assert.Equal(ids.Select(i => GameData.Instance.Textdata.GetTextEntry(GameData.Instance.BuildingData.GetBaseBuildingDataById(i).NameId).Text),
				rows.Select(r => r.NameLabel.text));
			Assert.Equal(TextHelper.GetText(1606), shop.mSectionWindow.TitleLabel.text);
			Close(shop);
		}

		/// <summary>MainMenu's gems button (MainMenu.cs:394), until the platform's gem packs show.</summary>
		static ShopPromotionItem[] OpenStash(out ShopSection pShop)
		{
			MainMenu.Instance.OnGemsButtonPress();
			ShopSection shop = null;
			// Waits until the shop exists and the platform's packs are drawn as promotion rows.
			Frames.UntilLive(() => (shop = Object.FindObjectOfType<ShopSection>()) != null && shop.ItemRoot.GetComponentsInChildren<ShopPromotionItem>().Length > 0);
			pShop = shop;
			return shop.ItemRoot.GetComponentsInChildren<ShopPromotionItem>();
		}

		[Fact]
		public void TheStashShowsThePlatformsGemPacksAndAnUnpaidPurchaseGrantsNothing()
		{
			ShopSection shop;
			ShopPromotionItem[] packs = OpenStash(out shop);
			// StoreAndroid.xml, the platform's game cards.
			Assert.Equal(("100", SopGameProperty.Instance.CurrencyString + " 0.99"), (packs[0].labelPoints.text, packs[0].labelPrice.text));
			// A plain pack shows neither the discount nor the hot-sale badge (ShopPromotionItem.UpdateUI).
			Assert.Equal((false, false), (packs[0].ObjectDiscount.activeSelf, packs[0].ObjectHotsale.activeSelf));
			int gems = Player.Gems;

			packs[0].ButtonGetClick();
			// Without an approved payment, the purchase must leave the gems unchanged on both the
			// client and the server after 30 frames.
			Frames.Run(30);

			Assert.Equal(gems, Player.Gems);
			Assert.Equal(gems, OnServer(u => u.Gems));
			Close(shop);
		}

		[Fact]
		public void APaidGemPackIsCreditedByThePlatformAndShownWithItsNotice()
		{
			ShopSection shop;
			ShopPromotionItem[] packs = OpenStash(out shop);
			int gems = Player.Gems;
			// Approves the next purchase with this receipt, so the platform credits the pack.
			Unibiller.ApproveNextPurchaseForTest("{\"orderId\":\"order-1\",\"productId\":\"gems_100\"}");

			packs[0].ButtonGetClick();
			// The first pack holds 100 gems, as the stash test shows.
			Frames.UntilLive(() => Player.Gems == gems + 100);

			Assert.Equal(gems + 100, OnServer(u => u.Gems));
			// The floating text (OverScreenText.cs:18) tells of the payment (SopBillManager.cs:494).
			Frames.UntilLive(() => Object.FindObjectsOfType<UILabel>().Any(l => l.text.Split('\n')[0] == TextHelper.GetText(1872)));
			Close(shop);
		}

		#endregion
	}
}
