/*
 * Base controller for popup sections that put their title into a shared SubsectionWindow. During a
 * tutorial, enabling a section darkens and disables its animated root. The title is a literal
 * TitleName when TitleTextID is 0 and a text entry otherwise. It is applied only once SetWindow
 * has given a window.
 */
using JALVEDOR.CCMafia.Tutorial;
using UnityEngine;


namespace JALVEDOR.CCMafia.UI
{
    public class Subsection : PopupWindowSceneController
    {
        public string TitleName;
        public int TitleTextID;

        public SubsectionWindow mSectionWindow;

        void OnEnable()
        {
            if (TutorialManager.Instance != null && TutorialManager.Instance.IsTutorialInProgress() && TutorialUICollector.Instance != null)
            {
                TutorialUICollector.Instance.DisableAndDarkenRecursively(animatedRoot);
            }
        }

        public void SetWindow(SubsectionWindow pSectionWindow)
        {
            mSectionWindow = pSectionWindow;
            SetTitle();
        }

        protected virtual void SetTitle()
        {
            if (mSectionWindow != null)
            {
                if (TitleTextID == 0)
                {
                    mSectionWindow.SetTitle(TitleName);
                }
                else
                {
                    mSectionWindow.SetTitleToTextEntry(TitleTextID);
                }
            }
        }
    }
}
