/*
 * Window controller that also carries a readable and writable scene name.
 */
namespace JALVEDOR.UI
{
    public interface IWindowSceneController: IWindowController
    {
        string SceneName { get; set; }
    }
}
