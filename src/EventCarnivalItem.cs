/*
 * Shows one event carnival entry. InitData replaces the held data and refills the icon, labels and
 * button text from it. ButtonGetClick acts on the entry's type: Shop opens the shop at the stash
 * category, Web opens a web view, and any other type does nothing.
 */
using UnityEngine;

using JALVEDOR.CCMafia.UI;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.CCMafia.Authentication;

public class EventCarnivalItem : MonoBehaviour
{
    //無單純的 Item 也無 Shared Data 對應的 Triple 結構，固須用此 Class
    private EventCarnivalItemData Data;

    public UISprite         spriteIcon;
    public UILabel          labelTitle;
    public UILabel          labelEventType;
    public UILabel          labelComment;
    public UILabel          labelRewardComment;

    public UILabel          labelTime;
    #region Go to page button

    public GameObject       ObjectButtonGoToPage;
    public UILabel          labelButton;

    public GameObject       ObjectEventType;
    public UILabel          labelButtonComment;

    #endregion

    void Awake()
    {
        // Gives Data a default, so a click before InitData reads an empty entry instead of a null
        // reference.
        Data   = new EventCarnivalItemData();
    }

    public void InitData(EventCarnivalItemData pData)
    {
        Data = pData;
        UpdateUI();
    }

    public void ButtonGetClick()
    {
        if (Data.Type == EventTaskType.Shop)
        {

            ShopSection.OpenWindowToCatagory(ShopSection.ShopCatagoryType.Stash);
        }
        else if (Data.Type == EventTaskType.Web)
        {
            string title = TextHelper.GetText(1880);
            // The signed key is always joined with "?", so Url is expected to carry no query
            // string of its own. For example, ".../page" becomes ".../page?signed_key=" followed
            // by the key.
            string url = Data.Url + "?signed_key=" + SopGameProperty.Instance.SignedKey;
            WebViewSection.OpenWindow(url, title);
        }
    }

    private void UpdateUI()
    {
        spriteIcon.spriteName = Data.ImageIcon;
        labelComment.text = Data.Comment;
        labelTime.text = Data.EventTime;
        labelTitle.text = Data.Name;
        labelRewardComment.text = Data.RewardComment;
        labelEventType.text = Data.EventTypeComment;

        #region Go to page button

        // These checks only hide objects and nothing here shows them again, so calling InitData
        // again on the same item leaves an object hidden that an earlier entry hid.
        if (Data.EventTypeComment == string.Empty)
        {
            ObjectEventType.SetActive(false);
        }

        if ( Data.Type == EventTaskType.Normal )
        {
            ObjectButtonGoToPage.SetActive(false);
        }

        labelButtonComment.text = Data.ButtonComment;

        #endregion
    }
}
