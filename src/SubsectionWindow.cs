/*
 * Section window frame that shows a title, literal or from a text entry. On click it runs an
 * optional close callback, then pops every dialog.
 */
using JALVEDOR.CCMafia.Data;
using JALVEDOR.UI;
using UnityEngine;


public class SubsectionWindow : MonoBehaviour
{
    public delegate void CloseWindowCallback ();

    public UILabel TitleLabel;

    private CloseWindowCallback closeCallback;

    public void SetTitle (string pTitle)
    {
        TitleLabel.text = pTitle;
    }

    public void SetTitleToTextEntry (int pTextID)
    {
        TitleLabel.text = GameData.Instance.Textdata.GetTextEntry(pTextID).Text;
    }

    public void SetCloseCallback (CloseWindowCallback pCallback)
    {
        closeCallback = pCallback;
    }
    
    private void OnClick ()
    {
        if(closeCallback != null)
        {
            closeCallback();
        }
        WindowManager.Instance.PopAllDialogs();
    }
}
