/*
 * Listens for fight club enter, exit and loaded notifications and turns them into pushing or
 * popping a FightClubContext on the game context stack. An enter request stores the opponent and
 * report ids, closes the top dialog and opens the loading window. Only when that window reports it
 * is open is the context built from the stored ids and pushed. The isLoading flag blocks further
 * enter requests until the LOADED notification arrives, and VISIBLE is broadcast once the loading
 * window has finished hiding.
 */
using JALVEDOR.CCMafia.FightClub;
using JALVEDOR.CCMafia.UI;
using JALVEDOR.GameContext;
using JALVEDOR.NC;
using JALVEDOR.NC.Context;
using JALVEDOR.UI;
using UnityEngine;


namespace JALVEDOR.CCMafia.Context {
    /// <summary>
    /// This class is in charge of loading and exiting the fight club context
    /// </summary>
    public class FightClubContextManager {
        /// <summary>
        /// Created lazily by either Instance or Create; the private constructor registers the
        /// listeners, so each instance adds exactly one set of handlers.
        /// </summary>
        private static FightClubContextManager instance;

        private long opponentId;
        private uint reportId;

        private bool isLoading;

        private FightClubContextManager() {
            this.Init();
        }

        public static FightClubContextManager Instance {
            get {
                if (FightClubContextManager.instance == null) {
                    FightClubContextManager.instance = new FightClubContextManager();
                }
                return FightClubContextManager.instance;
            }
        }

        public static void Create() {
            if (FightClubContextManager.instance == null) {
                FightClubContextManager.instance = new FightClubContextManager();
            }
        }

        /// <summary>
        /// Resets the stored ids and the loading guard but leaves the notification listeners
        /// registered.
        /// </summary>
        public void Clear() {
            this.opponentId = 0;
            this.reportId = 0;
            this.isLoading = false;
        }

        /// <summary>
        /// Registers notification events
        /// </summary>
        private void Init() {
            NotificationCenter.Instance.AddListener<long, uint>(FightClubContextNotification.ENTER, this.OnEnterNotification);
            NotificationCenter.Instance.AddListener(FightClubContextNotification.EXIT, this.OnExitNotification);
            NotificationCenter.Instance.AddListener(FightClubContextNotification.LOADED, this.OnLoaded);
        }

        private void OnEnterNotification(long pOpponentID, uint pReportId) {
            if (this.isLoading) {
                Debug.LogWarning("Ignoring message to load Fight Club because we're already in the middle of loading Fight Club.");
            }
            else {
                // Without heroes the ids are not stored and no loading starts; the player gets the
                // need-heroes prompt instead.
                bool hasHeroes = UIUtil.DoesPlayerHaveHeroes(true, true);
                if (hasHeroes) {
                    this.opponentId = pOpponentID;
                    this.reportId = pReportId;

                    WindowManager.Instance.PopDialog();
                    LoadingSection.OpenWindow(this.OnLoadingWindowOpened, OnLoadingWindowClosed);
                    // Set after OpenWindow is called and stays true until OnLoaded runs, so enter
                    // requests in between are dropped with a warning.
                    this.isLoading = true;
                }
                else {
                    PromptPopup.OpenNeedHeroesWindow();
                }
            }
        }

        private void OnLoadingWindowOpened() {
            // Reads the ids stored by OnEnterNotification, so it relies on the loading window
            // opening only after they were set.
            FightClubContext context = new FightClubContext(this.opponentId, this.reportId);
            GameContextManager.Instance.PushContext(context);
        }

        private static void OnLoadingWindowClosed(DialogInfo info) {
            // Other dialog states are ignored, so VISIBLE is sent only once the hide animation has
            // finished.
            if (info.state == DialogInfo.DialogState.HideAnimationFinished) {
                NotificationCenter.Instance.Notify(FightClubContextNotification.VISIBLE);
            }
        }

        private void OnExitNotification() {
            GameContextManager.Instance.PopContext();
        }

        private void OnLoaded() {
            this.isLoading = false;
        }

    }
}
