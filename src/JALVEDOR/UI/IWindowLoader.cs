/*
 * Loader whose load callback receives an IWindowLoader, from which the window's controller can be
 * fetched.
 */
namespace JALVEDOR.UI
{
    using System;

    public interface IWindowLoader
    {
        void LoadWindow(Action<IWindowLoader> pOnWindowLoadedCallback);

        void UnloadWindow();

        IWindowController GetWindowController();
    }

}
