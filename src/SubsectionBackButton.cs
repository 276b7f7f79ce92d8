/*
 * Back button that first runs an optional callback, then pops the top dialog unless isInternal is
 * set.
 */
using UnityEngine;
using JALVEDOR.UI;


public class SubsectionBackButton : MonoBehaviour
{
    public delegate void BackClickCallback ();
    private BackClickCallback backCallback;
	public bool isInternal;
		
	public void SetCallback (BackClickCallback func)
	{
	    backCallback = func;
	}
	
    private void OnClick ()
    {
        if(backCallback != null)
        {
            backCallback();
        }
		if (isInternal == false)
		{
        	WindowManager.Instance.PopDialog();
		}
    }
}
