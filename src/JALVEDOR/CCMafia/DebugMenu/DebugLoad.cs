/*
 * Shows a draggable startup window, drawn with Unity's immediate-mode GUI, where a tester picks a
 * server from a fixed list or types a custom IP, switches SOP on or off and enters a numeric id to
 * log in as. Start restores earlier choices from PlayerPrefs, and OnGUI redraws the window on
 * every GUI pass from fields that carry the edits between frames. Pressing Start only raises a
 * flag. Update then calls BeginGameLoad, which saves the choices, sets SopManager and the
 * AuthManager login details, creates persistent debug menu objects and loads the loading-screen
 * scene.
 */
using System;
using JALVEDOR.CCMafia.Authentication;
using UnityEngine;

namespace JALVEDOR.CCMafia.DebugMenu
{
    public class DebugLoad : MonoBehaviour
    {
        public const string PREFKEY_IGGID = "PREFKEY_IGGID";
        public const string PREFKEY_SERVERID = "PREFKEY_SERVERID";
        public const string PREFKEY_USESOP = "PREFKEY_USESOP";
        public const string PREFKEY_CUSTOMSERVERIP = "PREFKEY_CUSTOMSERVERIP";
        public const string PREFKEY_USE_IN_GAME_DEBUG_MENU = "PREFKEY_USE_IN_GAME_DEBUG_MENU";
        public const string PREFKEY_USE_IN_GAME_DEBUG_BATTLE_TARGET = "PREFKEY_USE_IN_GAME_DEBUG_BATTLE_TARGET";

        private bool useSop = false;

        private int serverId = 0;
        /// <summary>
        /// Parallel to serverInfos: serverInfos[i] labels servers[i], and the last slot is the
        /// editable custom address. DrawServerLabels loops to servers.Length but indexes
        /// serverInfos, so both arrays must keep the same length.
        /// </summary>
        private string[] servers = {"devtest.example", "203.0.113.10", "203.0.113.11", "203.0.113.12", "0.0.0.0"};

        private string[] serverInfos =
            {"Local test:", "Real server US:", "Test server US:", "Experimental build:", "Other:"};

        private Rect windowRect = new Rect(100, 10, 600, 530);
        /// <summary>
        /// Set in Awake to servers.Length - 1, which is 4 with five entries.
        /// </summary>
        private int customServerIndex = 0;

        /// <summary>
        /// idText holds whatever the user typed, even when it is not a valid number; jalvedorId
        /// keeps the last accepted value while the text is being edited.
        /// </summary>
        private int jalvedorId = 44;
        private string idText = "44";

        private bool isInGameDebugMenuShown = false;
        private bool isInGameDebugBattleTargetShown = false;

        /// <summary>
        /// Set by the Start button inside the GUI pass and consumed in Update, so BeginGameLoad,
        /// which loads a scene, runs outside OnGUI and once per click.
        /// </summary>
        private bool shouldBeginGame;
        private int fontSize;
        public GUISkin toggleSkin;
        private GUIStyle defaultStyle;
        private GUIStyle buttonStyle;
        private GUIStyle toggleStyle;
        private GUIStyle textBoxStyle;


        private void Awake()
        {
            // The width is the screen width minus 30 but at least 520, the height is half the
            // width plus 200, and the window is centred horizontally. For example, a 1280-wide
            // screen gives width 1250, height 625 + 200 = 825, x = 640 - 625 = 15 and fontSize =
            // 1250 / 21 = 59. A 400-wide screen gives width 520 and x = 200 - 260 = -60.
            int screenWidth = Math.Max(Screen.width - 30, 520);
            int screenHeight = Mathf.FloorToInt(screenWidth * 0.5f) + 200;

            windowRect = new Rect((Screen.width / 2) - screenWidth / 2, 10, screenWidth, screenHeight);
            fontSize = (int) windowRect.width / 21;
            customServerIndex = servers.Length - 1;
        }

        private void OnGUI()
        {
            windowRect = GUI.Window(0, windowRect, DrawWindowCallback, string.Empty);
        }

        private void DrawWindowCallback(int windowID)
        {
            Draw();
            GUI.DragWindow(new Rect(0, 0, 10000, 10000));
        }

        private void WithLabel(string text, GUIStyle style)
        {
            GUILayout.Label(text, style);
        }

        private void WithCustomIpField(string text, GUIStyle style)
        {
            // Writes the typed text straight into the servers array on each pass, so the custom
            // slot always matches the field and is what BeginGameLoad logs in to when that row is
            // selected.
            servers[customServerIndex] = GUILayout.TextField(text, style);
        }

        private bool IsCustomIpValid()
        {
            if (serverId == customServerIndex)
            {
                System.Net.IPAddress ip;
                if (!System.Net.IPAddress.TryParse(servers[customServerIndex], out ip))
                {
                    return false;
                }
                
                if (!ip.ToString().Equals(servers[customServerIndex]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Runs on every GUI pass. As a side effect it copies a valid id into jalvedorId, which is
        /// what BeginGameLoad later saves and uses to log in.
        /// </summary>
        private bool IsConfigurationValid()
        {
            if (!IsCustomIpValid())
            {
                return false;
            }

            int id = -1;
            // TryParse leaves id at 0 on failure, so empty text, non-digits, "0" and negatives all
            // fail the check below and keep Start disabled.
            int.TryParse(idText, out id);
            if (id <= 0)
            {
                return false;
            }
            jalvedorId = id;

            return true;
        }

        /// <summary>
        /// Draws a 64-pixel-wide button showing "X" when value is true, then the description
        /// through pDrawDescription. It returns the flipped value only on the frame the button is
        /// clicked. Callers get checkbox behaviour (SOP) or radio behaviour (server rows) from how
        /// they use the result.
        /// </summary>
        private bool Toggle2(bool value, string text, GUIStyle pToggleStyle, GUIStyle pLabelStyle,
            Action<string, GUIStyle> pDrawDescription)
        {
            GUILayout.BeginHorizontal();
            bool result = value;
            if (GUILayout.Button(value ? "X" : " ", pToggleStyle, GUILayout.Width(64)))
            {
                result = !value;
            }

            pDrawDescription(text, pLabelStyle);
            GUILayout.EndHorizontal();
            return result;
        }

        protected virtual void Draw()
        {
            GUI.skin = toggleSkin;
            defaultStyle = new GUIStyle(GUI.skin.label) {fontSize = fontSize};
            buttonStyle = new GUIStyle(GUI.skin.button) {fontSize = fontSize};
            toggleStyle = buttonStyle;
            textBoxStyle = new GUIStyle(GUI.skin.textField) {fontSize = fontSize};

            GUILayout.BeginHorizontal();
            DrawHeaderAndSopToggle(defaultStyle, toggleStyle);
            GUILayout.EndHorizontal();

            GUILayout.Space(20);

            GUILayout.BeginHorizontal();
            DrawServerList(defaultStyle, toggleStyle, textBoxStyle);
            GUILayout.EndHorizontal();

            GUILayout.Space(10);

            // Greys out the Start button while the configuration is invalid. GUI.enabled is set
            // back to true so the id field drawn below stays editable; otherwise a bad id could
            // never be corrected.
            GUI.enabled = IsConfigurationValid();
            DrawStartButton(buttonStyle);
            GUI.enabled = true;
            GUILayout.Space(10);

            // The id field is hidden while SOP is on, but jalvedorId is still saved and sent to
            // login.
            if (!useSop)
            {
                GUILayout.BeginHorizontal();
                DrawIdSelector(defaultStyle, textBoxStyle);
                GUILayout.EndHorizontal();
            }
        }

        private void DrawHeaderAndSopToggle(GUIStyle pLabelStyle, GUIStyle pToggleStyle)
        {
            GUILayout.BeginVertical();
            GUILayout.Label("Select server", pLabelStyle);
            GUILayout.EndVertical();

            GUILayout.FlexibleSpace();

            GUILayout.BeginVertical();
            useSop = Toggle2(useSop, "Use SOP", pToggleStyle, pLabelStyle, WithLabel);
            GUILayout.EndVertical();
        }

        private void DrawServerList(GUIStyle pLabelStyle, GUIStyle pToggleStyle, GUIStyle pTextBoxStyle)
        {
            GUILayout.BeginVertical();
            DrawServerLabels(pLabelStyle);
            GUILayout.EndVertical();

            GUILayout.BeginVertical();
            DrawServerToggles(pLabelStyle, pToggleStyle, pTextBoxStyle);
            GUILayout.EndVertical();
        }

        private void DrawServerLabels(GUIStyle pLabelStyle)
        {
            for (int i = 0; i < servers.Length; i++)
            {
                GUILayout.Label(serverInfos[i], pLabelStyle);
            }
        }

        /// <summary>
        /// A row is on when serverId equals its index. Toggle2 returns true only when an unselected
        /// row is clicked, which selects that row. Clicking the selected row returns false and is
        /// ignored, so one row stays selected. The custom row draws a text field instead of a
        /// label.
        /// </summary>
        private void DrawServerToggles(GUIStyle pLabelStyle, GUIStyle pToggleStyle, GUIStyle pTextBoxStyle)
        {
            for (int i = 0; i < servers.Length; i++)
            {
                if (i == customServerIndex)
                {
                    if (Toggle2(serverId == (int) i, servers[i], pToggleStyle, pTextBoxStyle, WithCustomIpField))
                    {
                        serverId = (int) customServerIndex;
                    }
                }
                else
                {
                    if (Toggle2(serverId == (int) i, servers[i], pToggleStyle, pLabelStyle, WithLabel))
                    {
                        serverId = (int) i;
                    }
                }
            }
        }

        private void DrawStartButton(GUIStyle pButtonStyle)
        {
            if (GUILayout.Button("Start", pButtonStyle))
            {
                shouldBeginGame = true;
            }
        }

        private void DrawIdSelector(GUIStyle pLabelStyle, GUIStyle pTextBoxStyle)
        {
            GUILayout.Label("Enter JALVEDOR Id to log in as", pLabelStyle);
            idText = GUILayout.TextField(idText, pTextBoxStyle);
        }

        /// <summary>
        /// Runs after Awake, so customServerIndex is already set when the saved custom address is
        /// put back into its slot. Each value is restored only if its key exists; otherwise the
        /// field initialisers stay.
        /// </summary>
        void Start()
        {
            if (PlayerPrefs.HasKey(PREFKEY_IGGID))
            {
                jalvedorId = PlayerPrefs.GetInt(PREFKEY_IGGID);
                idText = jalvedorId.ToString();
            }

            if (PlayerPrefs.HasKey(PREFKEY_SERVERID))
            {
                serverId = PlayerPrefs.GetInt(PREFKEY_SERVERID);
            }

            if (PlayerPrefs.HasKey(PREFKEY_USESOP))
            {
                useSop = (PlayerPrefs.GetInt(PREFKEY_USESOP) == 1);
            }

            if (PlayerPrefs.HasKey(PREFKEY_CUSTOMSERVERIP))
            {
                servers[customServerIndex] = PlayerPrefs.GetString(PREFKEY_CUSTOMSERVERIP);
            }

            if (PlayerPrefs.HasKey(PREFKEY_USE_IN_GAME_DEBUG_MENU))
            {
                isInGameDebugMenuShown = (PlayerPrefs.GetInt(PREFKEY_USE_IN_GAME_DEBUG_MENU) == 1);
            }

            if (PlayerPrefs.HasKey(PREFKEY_USE_IN_GAME_DEBUG_BATTLE_TARGET))
            {
                isInGameDebugBattleTargetShown = (PlayerPrefs.GetInt(PREFKEY_USE_IN_GAME_DEBUG_BATTLE_TARGET) == 1);
            }
        }

        public void BeginGameLoad()
        {
            //save prefs
            PlayerPrefs.SetInt(PREFKEY_USESOP, useSop ? 1 : 0);
            PlayerPrefs.SetInt(PREFKEY_IGGID, jalvedorId);
            PlayerPrefs.SetInt(PREFKEY_SERVERID, serverId);

            // When another server is selected this check returns true, so the custom text is saved
            // as typed. With the custom row selected, the text is saved only if it is a valid
            // address.
            if (IsCustomIpValid())
            {
                PlayerPrefs.SetString(PREFKEY_CUSTOMSERVERIP, servers[customServerIndex]);
            }

            PlayerPrefs.SetInt(PREFKEY_USE_IN_GAME_DEBUG_MENU, isInGameDebugMenuShown ? 1 : 0);
            PlayerPrefs.SetInt(PREFKEY_USE_IN_GAME_DEBUG_BATTLE_TARGET, isInGameDebugBattleTargetShown ? 1 : 0);

            if (useSop)
            {
                JALVEDOR.SOP.SopManager.IsEnable = true;
            }
            else
            {
                JALVEDOR.SOP.SopManager.IsEnable = false;
            }

            // Passes the address at serverId, which for the custom row is the text typed into its
            // field.
            AuthManager.Instance.SetLoginDetails(jalvedorId, servers[serverId]);

            if (isInGameDebugMenuShown)
            {
                GameObject debugMenu = new GameObject("DebugMenu2");
                debugMenu.AddComponent<DebugMenu2>();
                // DontDestroyOnLoad keeps these objects alive through the scene load at the end of
                // this method.
                DontDestroyOnLoad(debugMenu);
            }
            
            if (isInGameDebugBattleTargetShown)
            {
                GameObject battleTargetMenu = new GameObject("DebugBattleTargetInfo");
                battleTargetMenu.AddComponent<DebugBattleTarget>();
                DontDestroyOnLoad(battleTargetMenu);
            }

            GameObject mainMenu = new GameObject("_debug_mainmenu");
            mainMenu.AddComponent<DebugMenuController>();
            DontDestroyOnLoad(mainMenu);

            Application.LoadLevel("GameLoadingScreen");
        }

        void Update()
        {
            if (shouldBeginGame)
            {
                BeginGameLoad();
                shouldBeginGame = false;
            }
        }
    }
}
