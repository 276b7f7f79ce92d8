/*
 * Keeps a hidden main menu that four touches or F1 toggles. Its buttons open one of three sub-menu
 * objects that Awake creates inactive and keeps across scene loads. Open sub-menus form a stack:
 * pushing hides the current top and the main menu, and popping shows the menu beneath, or the main
 * menu once the stack is empty. ShowMainMenu keeps isShowingMenus and the active state of a
 * touch-capture overlay in step.
 */
using UnityEngine;
using System.Collections.Generic;
using JALVEDOR.Utility;

namespace JALVEDOR.CCMafia.DebugMenu
{
    public class DebugMenuController : MonoBehaviour
    {
        public enum MenuType
        {
            DebugMenu2,
            BattleTarget,
            BattleSettings,
        }

        /// <summary>
        /// Remembers that the toggle input was already down last frame, so holding F1 or four
        /// fingers toggles the menu once, not every frame.
        /// </summary>
        private bool isButtonPressed;
        private bool isShowingMenus = false;

        public GameObject touchCaptureOverlay;
        private Dictionary<MenuType, GameObject> subMenuObjects = new Dictionary<MenuType, GameObject>();
        private Stack<MenuType> subMenuStack = new Stack<MenuType>();

        void Awake()
        {
            isButtonPressed = false;
            Instance = this;

            GameObject touchOverlayObject = Resources.Load("Prefabs/Debug/debug_menu_overlay") as GameObject;
            touchCaptureOverlay = Instantiate(touchOverlayObject) as GameObject;
            touchCaptureOverlay.name = "debug_menu_main_touch_overlay";
            DontDestroyOnLoad(touchCaptureOverlay);
            // The overlay must exist before this call, which deactivates it so the menu starts
            // hidden.
            ShowMainMenu(false);

            // Dictionary.Add throws on a repeated key, so each MenuType can be registered only
            // once.
            AddSubMenu<DebugBattleTarget>(MenuType.BattleTarget);
            AddSubMenu<DebugMenu2>(MenuType.DebugMenu2);
            AddSubMenu<DebugBattleSettings>(MenuType.BattleSettings);

        }
     
        protected virtual void Draw()
        {
            GUILayout.BeginVertical();
            GUILayout.BeginHorizontal();

            DrawSubMenuOption("Battle Target", MenuType.BattleTarget);
            DrawSubMenuOption("Debug Menu 2", MenuType.DebugMenu2);
            DrawSubMenuOption("Battle Settings", MenuType.BattleSettings);

            GUILayout.EndHorizontal();
            GUILayout.EndVertical();

        }

        void Update()
        {
            if (Input.touchCount >= 4 || Input.GetKey(KeyCode.F1))
            {
                if (!isButtonPressed)
                {
                    // Opening or closing the main menu also closes every sub-menu. When a sub-menu
                    // was open, the last pop leaves the main menu showing.
                    ShowMainMenu(!isShowingMenus);
                    PopAll();
                }
                isButtonPressed = true;
            }
            else
            {
                isButtonPressed = false;
            }
        }

        private void AddSubMenu<T>(MenuType pType) where T : MonoBehaviour
        {
            GameObject menuObj = new GameObject("_debug_" + typeof(T).Name);
            DontDestroyOnLoad(menuObj);
            menuObj.AddComponent<T>();
            menuObj.SetActive(false);
            subMenuObjects.Add(pType, menuObj);
        }

        void OnGUI()
        {
            if (isShowingMenus)
            {
                // The window fills the screen less 50 pixels on each side and 20 at top and
                // bottom, for example 1180 by 680 on a 1280 by 720 screen. It makes no drag call,
                // so it cannot be moved.
                Rect r = new Rect(50, 20, (Screen.width - 100), (Screen.height - 40));
                GUI.backgroundColor = new Color(0f, 0f, 0f, 1.0f);
                GUI.Window(1, r, DrawWindowCallback, "Main Menu");
            }
        }

        private void DrawWindowCallback(int windowID)
        {
            Draw();
        }

        private void DrawSubMenuOption(string pOptionName, MenuType pMenuType)
        {
            if (GUILayout.Button(pOptionName, GUILayout.Width(200), GUILayout.Height(50)))
            {
                PushSubMenu(pMenuType);
            }
        }

        /// <summary>
        /// Only the top sub-menu is active at a time; the previous top is hidden but stays on the
        /// stack for PopSubMenu to restore.
        /// </summary>
        public void PushSubMenu(MenuType pMenuType)
        {
            if (subMenuStack.Count > 0)
            {
                MenuType currentTopMenu = subMenuStack.Peek();
                GameObject currentTopMenuObject = subMenuObjects[currentTopMenu];
                currentTopMenuObject.SetActive(false);
            }

            GameObject newMenuObject = subMenuObjects[pMenuType];
            newMenuObject.SetActive(true);
            subMenuStack.Push(pMenuType);

            ShowMainMenu(false);
        }

        public void PopSubMenu()
        {
            // Stack.Pop throws InvalidOperationException on an empty stack, so callers must check
            // Count first, as PopAll does.
            MenuType currentTopMenu = subMenuStack.Pop();
            GameObject currentTopMenuObject = subMenuObjects[currentTopMenu];
            currentTopMenuObject.SetActive(false);
            if (subMenuStack.Count > 0)
            {
                currentTopMenu = subMenuStack.Peek();
                GameObject nextTopMenuObject = subMenuObjects[currentTopMenu];
                nextTopMenuObject.SetActive(true);
                ShowMainMenu(false);
            }
            else
            {
                ShowMainMenu(true);
            }

        }

        private void ShowMainMenu(bool pShow)
        {
            touchCaptureOverlay.SetActive(pShow);
            isShowingMenus = pShow;
        }

        public void PopAll()
        {
            while (subMenuStack.Count > 0)
            {
                PopSubMenu();
            }
        }

        public static DebugMenuController Instance { get; private set; }

        void OnDestroy()
        {
        }

    }
}
