/*
 * Window contract: setup from a parameter dictionary, show and hide animations with completion
 * callbacks, input and activation toggles, camera depth and destruction.
 */
namespace JALVEDOR.UI
{
    using System;
    using System.Collections.Generic;

    public interface IWindowController
    {
        void SetupDialog(Dictionary<string, object> parameters, Action onSetupDone);

        void BeginShowAnimation(Action onAnimationFinished);
        void BeginHideAnimation(Action onAnimationFinished);

        void EnableInput(bool pEnable);

        void ActivateWindow(bool pActivate);

        void SetCameraDepth(int pDepth);

        /// <summary>
        /// Destroy the GameObject of the window.
        /// </summary>
        void DestroyDialog();
    }
}
