/*
 * Runs a dialog that WindowManager pushes from a scene loader with empty data. While active, it
 * cycles its label through "Loading" plus zero to three dots every timeStep seconds.
 */
using JALVEDOR.UI;
using System.Collections.Generic;

namespace JALVEDOR.CCMafia.UI
{
    public class GameConnect : Subsection
    {
        private const string WINDOW_SCENE_NAME = "GameConnect";
        public UILabel loadingLabel;
        private int dotCount;
        private float timeCount;
        private float timeStep = 0.3f;

        public static void OpenWindow()
        {
            Dictionary<string, object> data = new Dictionary<string, object>();

            WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), data, null);
        }

        void Update()
        {
            timeCount += UnityEngine.Time.deltaTime;
            if (timeCount > timeStep)
            {
                UpdateLoadingLabel();
                // The timer is reset to zero rather than reduced by timeStep, so any overshoot
                // past 0.3 s is dropped.
                timeCount = 0;
            }
        }

        void UpdateLoadingLabel()
        {
            string loading = "Loading";
            for (int i = 0; i < dotCount; i++ )
            {
                loading += ".";
            }
            loadingLabel.text = loading;
            // dotCount runs 0, 1, 2, 3 and then wraps to 0, so four label states repeat.
            dotCount++;
            if (dotCount > 3)
            {
                dotCount = 0;
            }
        }
    }
}
