/*
 * Runs a stack of dialog windows through a state machine. Callers queue dialogs with PushDialog.
 * Update loads them one at a time once the current top dialog or the overlay is out of the way.
 * Each DialogInfo is stepped through loading, setup, show and hide by callbacks handed to its
 * window loader and scene controller, and DialogInfo.Callback() is called after each of its state
 * changes. A Regular dialog covered by a new one is hide-animated but kept on the stack, then
 * shown again when it is on top once more. A Fixed dialog is never hide-animated when covered; its
 * input and window are switched off directly, and the overlay handler fades in or out only when
 * the stack is empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace JALVEDOR.UI
{
    public class WindowManager : MonoBehaviour
    {
        /// <summary>
        /// These are states of the whole manager, not of single dialogs. Update acts only in
        /// DialogsHidden, WaitingForDialog and Idle; in every other state a completion callback
        /// moves it on. WaitingForDialog is the first member, so a new manager starts in it.
        /// </summary>
        private enum DialogManagerState
        {
            WaitingForDialog,
            Idle,
            DialogsHidden,
            PushingDialog,
            RepushingDialog,
            PopingDialog,
            HidingOverlay,
            ShowingOverlay,
        }

        /// <summary>
        /// Base for dialog camera depths; the first dialog on an empty stack gets this value plus
        /// 2.
        /// </summary>
        private int startingCameraDepth;

        /// <summary>
        /// Dialogs pushed but not yet loaded, in push order; LoadDialog takes one per DialogsHidden
        /// pass.
        /// </summary>
        private Queue<DialogInfo> dialogsToBeLoaded = new Queue<DialogInfo>();
        /// <summary>
        /// The top of the stack is the dialog on screen or being loaded; OnWindowLoaded and the
        /// show path use Peek to find it.
        /// </summary>
        private Stack<DialogInfo> loadedDialogs = new Stack<DialogInfo>();
        private DialogManagerState _state;
        private DialogManagerState State
        {
            get { return _state; }
            set { _state = value; }
        }

        private IScreenOverlay overlayHandler;

        /// <summary>
        /// Set only by Init, so Instance is null until Init has run.
        /// </summary>
        private static WindowManager _instance;
        public static WindowManager Instance { get { return _instance; } }

        /// <summary>
        /// Creates a new GameObject with the component each time it is called, replacing any
        /// earlier instance reference.
        /// </summary>
        public static void Init(IScreenOverlay pGameplayOverlay, int pStartingDepth)
        {
            GameObject lGameObject = new GameObject("_WindowManager");
            _instance = lGameObject.AddComponent<WindowManager>();
            _instance.startingCameraDepth = pStartingDepth;
            _instance.overlayHandler = pGameplayOverlay;
        }

        private void Update()
        {
            // DialogsHidden means nothing is being animated. A pending dialog is loaded first;
            // otherwise the top of the stack is brought back, or the overlay is faded out when the
            // stack is empty.
            if (State == DialogManagerState.DialogsHidden)
            {
                bool lIsDialogLoaded = LoadDialog();
                if (!lIsDialogLoaded)
                {
                    if (loadedDialogs.Count > 0)
                    {
                        DialogInfo dInfo = loadedDialogs.Peek();
                        if (dInfo.type == DialogInfo.DialogType.Fixed)
                        {
                            // A Fixed dialog was only deactivated and had its input turned off, so
                            // re-enabling input and reactivating it in HideGameplayOverlay is
                            // enough.
                            EnableInput(dInfo, true);
                            HideGameplayOverlay();
                        }
                        else
                        {
                            // A Regular dialog was hidden but not unloaded, so the setup callback
                            // is invoked directly. This skips LoadWindow and SetupDialog and only
                            // replays activation and the show animation.
                            State = DialogManagerState.RepushingDialog;
                            GetSetupDialogCallback(dInfo)();
                        }
                    }
                    else
                    {
                        HideGameplayOverlay();
                    }
                }
            }
            else if (State == DialogManagerState.WaitingForDialog)
            {
                // Dialogs pushed while another transition ran are picked up here once the manager
                // settles.
                if (dialogsToBeLoaded.Count > 0)
                {
                    ShowGameplayOverlay();
                }
            }
            else if (State == DialogManagerState.Idle)
            {
                // A dialog queued while a Regular dialog is shown first hides that dialog. Its
                // hide callback leads to DialogsHidden, where the queued one loads.
                if (dialogsToBeLoaded.Count > 0)
                {
                    HideDialog();
                }
            }
        }

        private void HideGameplayOverlay()
        {
            State = DialogManagerState.HidingOverlay;
            // Callers reach this only with a Fixed dialog on top or an empty stack; the Fixed case
            // touches no overlay.
            if (loadedDialogs.Count > 0 &&
                loadedDialogs.Peek().type == DialogInfo.DialogType.Fixed)
            {
                DialogInfo dInfo = loadedDialogs.Peek();
                System.Action lFadeCallback = delegate {
                    State = DialogManagerState.WaitingForDialog;
                    dInfo.dialogSceneController.ActivateWindow(true);
                };

                // Run synchronously because the overlay stays up under a Fixed dialog, so there is
                // no fade to wait for.
                lFadeCallback();
            }
            else if (loadedDialogs.Count == 0)
            {
                System.Action lFadeCallback = delegate {
                    State = DialogManagerState.WaitingForDialog;
                };
                // The state becomes WaitingForDialog only when the handler reports the fade out
                // has finished.
                overlayHandler.HideOverlay(lFadeCallback);
            }
        }

        private void ActivateGameplay()
        {
        }

        private void DectivateGameplay()
        {
        }

        private void ShowGameplayOverlay()
        {
            State = DialogManagerState.ShowingOverlay;

            // Moves to DialogsHidden so Update starts loading; with nothing pending or loaded, it
            // only logs.
            System.Action lFadeCallback = 
                delegate {
                    if (dialogsToBeLoaded.Count > 0 || loadedDialogs.Count > 0)
                    {
                        State = DialogManagerState.DialogsHidden;
                    }
                    else
                    {
                        Debug.LogError("WindowManager: Invalid State. Overlay is shown, but no dialog is selected.");
                    }
                };

            // The overlay fades in only for the first dialog. Over a Fixed dialog, that dialog is
            // deactivated and the callback runs at once.
            if (loadedDialogs.Count == 0)
            {
                overlayHandler.ShowOverlay(lFadeCallback);
            }
            else
            {
                DialogInfo dInfo = loadedDialogs.Peek();
                if (dInfo.type == DialogInfo.DialogType.Fixed)
                {
                    dInfo.dialogSceneController.ActivateWindow(false);
                    lFadeCallback();
                }
                else
                {
                    Debug.LogError("WindowManager: Invalid State when showing overlay.");
                }
            }
        }

        public void PushDialog(IWindowLoader pWindowLoader, Dictionary<string, object> parameters, 
                               System.Action<DialogInfo> callback = null)
        {
            // Plain pushes are always Regular.
            PushDialog(pWindowLoader, parameters, DialogInfo.DialogType.Regular, callback);
        }

        public void PushDialogToRoot(IWindowLoader pWindowLoader, Dictionary<string, object> parameters,
                                     DialogInfo.DialogType dialogType = DialogInfo.DialogType.Regular, 
                                     System.Action<DialogInfo> callback = null)
        {
            // Allowed only when no transition is running, since it unloads stack entries directly.
            if (State == DialogManagerState.Idle || State == DialogManagerState.WaitingForDialog)
            {
                if (loadedDialogs.Count > 0)
                {
                    // Pop returns the top dialog, the one on screen; it is set aside so only the
                    // dialogs beneath it are unloaded.
                    DialogInfo rootRegular = loadedDialogs.Pop();

                    System.Collections.Generic.IEnumerator<DialogInfo> e = loadedDialogs.GetEnumerator();
                    while (e.MoveNext())
                    {
                        DialogInfo __dInfo = e.Current;
                        __dInfo.windowLoader.UnloadWindow();
                    }

                    loadedDialogs.Clear();
                    // The stack now holds just the shown dialog. The new dialog is queued, and
                    // PopDialog hide-animates and unloads the top, which reaches DialogsHidden and
                    // loads the queued one onto an empty stack.
                    loadedDialogs.Push(rootRegular);
                    DialogInfo newDialog = new DialogInfo();
                    newDialog.windowLoader = pWindowLoader;
                    newDialog.type = dialogType;
                    newDialog.parameters = parameters;
                    newDialog.callbackFunc = callback;
                    dialogsToBeLoaded.Enqueue(newDialog);
                    PopDialog();
                }
                else
                {
                    // With an empty stack there is nothing to discard, so this is an ordinary
                    // push.
                    PushDialog(pWindowLoader, parameters, dialogType, callback);
                }
            }
            else
            {
                Debug.LogError("WindowManager.PushDialogToRoot() - Cannot push dialog to root if the dialo system is not at Idle state.");
            }
        }

        public void PushDialog(IWindowLoader pWindowLoader, Dictionary<string, object> parameters, DialogInfo.DialogType dialogType, 
                               System.Action<DialogInfo> callback = null)
        {
            DialogInfo dInfo = new DialogInfo();
            dInfo.windowLoader = pWindowLoader;
            dInfo.type = dialogType;
            dInfo.parameters = parameters;
            dInfo.callbackFunc = callback;
            // Queued first so that any hide callback finding DialogsHidden can load it through
            // Update.
            dialogsToBeLoaded.Enqueue(dInfo);

            // Starts making room: a Regular top in Idle begins its hide animation, while a Fixed
            // top in WaitingForDialog loses input.
            HideDialog();

            // Only in WaitingForDialog is the overlay or the Fixed top handled here; other states
            // reach loading through their own callbacks.
            if (State == DialogManagerState.WaitingForDialog)
            {
                ShowGameplayOverlay();
            }

            // Makes sure Update runs so the queued dialog is processed.
            this.enabled = true;
        }

        private void HideDialog()
        {
            if (loadedDialogs.Count > 0)
            {
                DialogInfo dInfo = loadedDialogs.Peek();

                // The hidden dialog stays on the stack (shouldKillDialog false) so it can be
                // re-shown after the dialog above it is popped.
                if (State == DialogManagerState.Idle)
                {
                    if (dInfo.type == DialogInfo.DialogType.Fixed)
                    {
                        Debug.LogError("WindowManager: trying to hide a fixed dialog when State == DialogManagerState.Idle.");
                    }
                    dInfo.state = DialogInfo.DialogState.HideAnimationBegun;
                    dInfo.Callback();
                    State = DialogManagerState.PopingDialog;
                    dInfo.dialogSceneController.BeginHideAnimation(GetBeginHideAnimationCallback(dInfo, false));
                }
                else if (State == DialogManagerState.WaitingForDialog)
                {
                    // A Fixed dialog stays loaded under the new one; only its input is disabled.
                    if (dInfo.type == DialogInfo.DialogType.Fixed)
                    {
                        EnableInput(dInfo, false);
                    }
                    else if (dInfo.type == DialogInfo.DialogType.Regular)
                    {
                        Debug.LogError("WindowManager: invalid state. It is WaitingForDialog, but the current diaplyed dialog is not a fixed dialog.");
                    }
                }
            }
        }

        private void EnableInput(DialogInfo dInfo, bool enable)
        {
            dInfo.dialogSceneController.EnableInput(enable);
            
        }

        public int GetLoadedDialogsCount()
        {
            return loadedDialogs.Count;
        }

        public void PopAllDialogs()
        {
            if (loadedDialogs.Count > 0)
            {
                // Peek gives the top dialog, which is the one kept for the animated pop;
                // everything beneath it is disposed without animation.
                DialogInfo root = loadedDialogs.Peek();
                if (State == DialogManagerState.Idle ||
                    (State == DialogManagerState.WaitingForDialog && root.type == DialogInfo.DialogType.Fixed))
                {
                    System.Collections.Generic.IEnumerator<DialogInfo> e = loadedDialogs.GetEnumerator();
                    while (e.MoveNext())
                    {
                        DialogInfo dInfo = e.Current;
                        if (dInfo != root)
                        {
                            // Every entry except the top is disposed, then the stack is rebuilt
                            // with just the top, and pending pushes are dropped before PopDialog
                            // hides and unloads it.
                            dInfo.Dispose();
                        }
                    }
                    loadedDialogs.Clear();
                    loadedDialogs.Push(root);
                    dialogsToBeLoaded.Clear();

                    PopDialog();
                }
                else if (State == DialogManagerState.DialogsHidden &&
                         root.type == DialogInfo.DialogType.Regular)
                {
                    // Between transitions with a Regular top nothing is animating, so every entry
                    // is disposed at once and both collections are emptied.
                    System.Collections.Generic.IEnumerator<DialogInfo> e = loadedDialogs.GetEnumerator();
                    while (e.MoveNext())
                    {
                        DialogInfo dInfo = e.Current;
                        dInfo.Dispose();
                    }
                    loadedDialogs.Clear();
                    dialogsToBeLoaded.Clear();
                }
            }
        }

        public void PopDialog()
        {
            if (loadedDialogs.Count > 0)
            {
                DialogInfo dInfo = null;
                // Popping in Idle removes the Regular top and unloads it after its hide animation;
                // the manager then reaches DialogsHidden, where Update re-shows the new top or
                // fades the overlay out.
                if (State == DialogManagerState.Idle)
                {
                    dInfo = loadedDialogs.Pop();
                    dInfo.state = DialogInfo.DialogState.HideAnimationBegun;
                    dInfo.Callback();
                    State = DialogManagerState.PopingDialog;

                    dInfo.dialogSceneController.BeginHideAnimation(GetBeginHideAnimationCallback(dInfo, true));
                }
                else if (State == DialogManagerState.WaitingForDialog)
                {
                    // In WaitingForDialog a pop is acted on only when a Fixed dialog is on top.
                    if (loadedDialogs.Peek().type == DialogInfo.DialogType.Fixed)
                    {
                        // The search runs before Pop, so it starts from the current top.
                        DialogInfo fixedDialog = GetMostTopDialog(DialogInfo.DialogType.Fixed);
                        dInfo = loadedDialogs.Pop();

                        if (fixedDialog != null)
                        {
                            fixedDialog.dialogSceneController.ActivateWindow(true);
                        }
                        else
                        {
                            // With no Fixed dialog found, the overlay is shown without a fade.
                            overlayHandler.ShowOverlayImmediately();
                        }
                        dInfo.state = DialogInfo.DialogState.HideAnimationBegun;
                        dInfo.Callback();
                        State = DialogManagerState.PopingDialog;

                        dInfo.dialogSceneController.BeginHideAnimation(GetBeginHideAnimationCallback(dInfo, true));
                    }
                }
            }
        }

        private DialogInfo GetMostTopDialog(DialogInfo.DialogType type, int count = 0)
        {
            // Stack.ToArray lists items from top to bottom, so index 0 is the newest. Count skips
            // that many matches, so 0 returns the topmost dialog of the type, 1 the next one down,
            // and no match returns null.
            DialogInfo[] dInfos = loadedDialogs.ToArray();
            for (int i = 0; i < dInfos.Length; ++i)
            {
                if (dInfos[i].type == type)
                {
                    if (count == 0)
                        return dInfos[i];
                    else
                        count--;
                }
            }
            return null;
        }

        /// <summary>
        /// The returned callback marks the dialog hidden and deactivates it. It unloads the window
        /// when shouldKillDialog is set, and finally sets DialogsHidden so Update decides what
        /// comes next.
        /// </summary>
        private System.Action GetBeginHideAnimationCallback(DialogInfo dInfo, bool shouldKillDialog)
        {
            System.Action lEndFadeCallback =
                delegate {
                    dInfo.state = DialogInfo.DialogState.HideAnimationFinished;
                    dInfo.Callback();

                    dInfo.dialogSceneController.ActivateWindow(false);

                    if (shouldKillDialog)
                    {
                        dInfo.windowLoader.UnloadWindow();
                    }

                    State = DialogManagerState.DialogsHidden;
                };
            return lEndFadeCallback;
        }

        private bool LoadDialog()
        {
            bool lIsDialogLoaded = false;
            if (dialogsToBeLoaded.Count > 0)
            {
                DialogInfo dInfo = dialogsToBeLoaded.Dequeue();
                dInfo.state = DialogInfo.DialogState.Loading;
                // The depth is computed before the push, so it is based on the dialog that was on
                // top before this one.
                dInfo.cameraDepth = GetNextCameraDepth();

                loadedDialogs.Push(dInfo);
                dInfo.Callback();

                State = DialogManagerState.PushingDialog;

                // The new dialog is pushed before loading starts because OnWindowLoaded finds it
                // with Peek. Update does not load again until DialogsHidden, so only one load is
                // in flight.
                dInfo.windowLoader.LoadWindow(OnWindowLoaded);

                lIsDialogLoaded = true;
            }
            return lIsDialogLoaded;
        }

        IEnumerator LoadLevel(string pSceneName)
        {
            Application.LoadLevelAdditive(pSceneName);
            yield return null;
        }

        /// <summary>
        /// Example: with startingCameraDepth 10, the first dialog gets 12, a dialog over it gets 13
        /// if it is Regular, and one over a Fixed dialog at 13 gets 15.
        /// </summary>
        private int GetNextCameraDepth()
        {
            if (loadedDialogs.Count > 0)
            {
                DialogInfo previousDialog = loadedDialogs.Peek();
                if (previousDialog.type == DialogInfo.DialogType.Fixed)
                {
                    return previousDialog.cameraDepth + 2;
                }
                else
                {
                    return previousDialog.cameraDepth + 1;
                }
            }
            else
            {
                return startingCameraDepth + 2;
            }
        }

        public void OnWindowLoaded(IWindowLoader pWindowLoader)
        {
            // The loaded window is taken to be the top of the stack, which holds while the manager
            // is in PushingDialog.
            DialogInfo dInfo = loadedDialogs.Peek();
            dInfo.state = DialogInfo.DialogState.Loaded;
            dInfo.dialogSceneController = pWindowLoader.GetWindowController();
            dInfo.dialogSceneController.SetCameraDepth(dInfo.cameraDepth);

            // Kept inactive during SetupDialog; the setup callback activates it just before the
            // show animation.
            dInfo.dialogSceneController.ActivateWindow(false);

            dInfo.Callback();

            // SetupDialog receives the push parameters and must invoke the callback to start the
            // show animation.
            dInfo.dialogSceneController.SetupDialog(dInfo.parameters, GetSetupDialogCallback(dInfo));
        }

        private System.Action GetSetupDialogCallback(DialogInfo dInfo)
        {
            // Shared by a first show after load and by a re-show in RepushingDialog.
            System.Action lSetupDialogCallback =
                delegate {
                    dInfo.state = DialogInfo.DialogState.ShowAnimationBegun;
                    dInfo.Callback();

                    dInfo.dialogSceneController.ActivateWindow(true);
                    dInfo.dialogSceneController.BeginShowAnimation(GetBeginShowAnimationCallback(dInfo));
                };
            return lSetupDialogCallback;
        }

        private System.Action GetBeginShowAnimationCallback(DialogInfo dInfo)
        {
            System.Action lBeginFadeCallback =
                delegate {
                    dInfo.state = DialogInfo.DialogState.ShowAnimationFinished;
                    // When showing finishes, a Fixed dialog leaves the manager in
                    // WaitingForDialog, so later pushes stack on top without hiding it; a Regular
                    // dialog leaves it Idle.
                    if (dInfo.type == DialogInfo.DialogType.Fixed)
                    {
                        State = DialogManagerState.WaitingForDialog;
                    }
                    else
                    {
                        State = DialogManagerState.Idle;
                    }

                };
            return lBeginFadeCallback;
        }
    }
}
