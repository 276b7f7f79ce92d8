/*
 * Screen overlay that can be shown or hidden at once, or with a callback that runs when it is
 * done.
 */
namespace JALVEDOR.UI
{
    using System;
    using UnityEngine;

    public interface IScreenOverlay
    {
        void HideOverlayImmediately();
         void ShowOverlayImmediately();

        void HideOverlay(Action callbackWhenDone);
        void ShowOverlay(Action callbackWhenDone);
    }
}
