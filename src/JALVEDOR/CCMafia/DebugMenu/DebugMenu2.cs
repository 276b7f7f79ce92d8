/*
 * Draws a small draggable debug window with shortcuts. FP Cam builds a free-flying camera rig from
 * MouseLook and PlayerController, Reset Tutorial sends a guide-update message for the logged-in
 * user, and Skip Tutorial posts a notification. While the current context is a GameSceneContext,
 * the window also shows an attack id field whose button posts the parsed id. The last id used is
 * saved in PlayerPrefs on click and restored in Awake.
 */
using UnityEngine;
using JALVEDOR.CCMafia.Authentication;
using JALVEDOR.CCMafia.Network;
using JALVEDOR.GameContext;
using JALVEDOR.CCMafia.Context;
using JALVEDOR.NC;

namespace JALVEDOR.CCMafia.DebugMenu
{
    public class DebugMenu2 : MonoBehaviour
    {
        public const string PREFKEY_DEBUGMENU2_ATTACKID = "PREFKEY_DEBUGMENU2_ATTACKID";

        public Rect windowRect = new Rect(200, 20, 250, 250);
        private string attackId = "44";

        private void Awake()
        {
            if (PlayerPrefs.HasKey(PREFKEY_DEBUGMENU2_ATTACKID))
            {
                attackId = PlayerPrefs.GetString(PREFKEY_DEBUGMENU2_ATTACKID);
            }
        }

        private void OnGUI()
        {
            windowRect = GUI.Window(1, windowRect, DrawWindowCallback, "Debug");
        }

        private void DrawWindowCallback(int windowID)
        {
            Draw();
            GUI.DragWindow(new Rect(0, 0, 10000, 10000));
        }

        protected virtual void Draw()
        {
            GUILayout.BeginVertical();

            if (GUILayout.Button("FP Cam"))
            {
                // The player object turns left and right, while the child head tilts up and down
                // and carries the camera one unit up. PlayerController moves the player along its
                // own facing. Each click builds another rig.
                GameObject player = new GameObject("player");
                GameObject head = new GameObject("playerHead");
                head.transform.parent = player.transform;
                head.transform.position = Vector3.up;
                Camera cam = head.AddComponent<Camera>();

                MouseLook cml = player.AddComponent<MouseLook>();
                cml.axes = MouseLook.RotationAxes.MouseX;
                MouseLook cmlHead = head.AddComponent<MouseLook>();
                cmlHead.axes = MouseLook.RotationAxes.MouseY;

                player.AddComponent<PlayerController>();
            }

            GUILayout.Space(10);

            if (GUILayout.Button("Reset Tutorial"))
            {
                MSG_REQUEST_UPDATEGUIDE msg = MsgFactory.Create<MSG_REQUEST_UPDATEGUIDE>();
                msg.UserId = AuthManager.Instance.JalvedorId;
                msg.Guide = 0;
                CCMafiaServerConnection.Instance.SendMessage(msg);
            }

            GUILayout.Space(10);

            if (GUILayout.Button("Skip Tutorial"))
            {
                NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Tutorial.TUTORIAL_SKIP_ALL");
            }

            GUILayout.Space(10);

            // The as cast yields null for any other context type, which hides the attack controls.
            IGameContext context = GameContextManager.Instance.GetCurrentContext<IGameContext>();
            GameSceneContext battleSceneContext = context as GameSceneContext;
            if (battleSceneContext != null)
            {
                GUILayout.BeginHorizontal();

                long attackIdNumber;
                // The button is disabled unless the text parses as a long, so the notification
                // always carries a parsed id. GUI.enabled is reset before the text field so that
                // bad text can still be corrected.
                GUI.enabled = long.TryParse(attackId, out attackIdNumber);
                if (GUILayout.Button("Attack ID"))
                {
                    PlayerPrefs.SetString(PREFKEY_DEBUGMENU2_ATTACKID, attackId);
                    NotificationCenter.Instance.Notify<long>("JALVEDOR.NC.Context.PlayerViewContext.PLAYERVIEW_CONTEXT_REQUEST_ATTACK_PLAYER_BASE",
                        attackIdNumber);
                }
                GUI.enabled = true;


                attackId = GUILayout.TextField(attackId);
            
                GUILayout.EndHorizontal();
            }


            GUILayout.EndVertical();
        }
    }
}
