/*
 * Shows floating message text from a prefab loaded once, fading it with an alpha tween that
 * restarts on each push. Every push plays the error sound unless it is suppressed.
 */
using UnityEngine;

public class OverScreenText
{
	private static GameObject textRoot;
	private static UILabel textLabel;
	private static TweenAlpha textAlphaTween;

	public static void Push(string pText, bool pClear = false, bool pSuppressErrorSound = false)
	{
		UILabel label = null;
		TweenAlpha tween = null;
		GetUI(ref label, ref tween, pSuppressErrorSound);
		
		// While the old text is still visible it is kept below the new line; when the text has
		// fully faded or pClear is set, the new text replaces it.
		label.text = (label.alpha <= 0 || pClear) ? pText : pText + '\n' + label.text;
		
		tween.ResetToBeginning();
		tween.PlayForward();
	}
	
	private static void GetUI(ref UILabel rLabel, ref TweenAlpha rTween, bool pSuppressErrorSound)
	{
		// Unity's null check is also true for a destroyed object, so a destroyed root, label or
		// tween is found or created again.
		if (textRoot == null)
		{
			textRoot = (GameObject)Object.Instantiate(Resources.Load("Prefabs/UIPrefabs/Popups/OverText", typeof(GameObject)));
		}
		if (textLabel == null)
		{
			textLabel = textRoot.GetComponentInChildren<UILabel>();
		}
		if (textAlphaTween == null)
		{
			textAlphaTween = textLabel.gameObject.GetComponent<TweenAlpha>();
		}
		
		rLabel = textLabel;
		rTween = textAlphaTween;
		
		if (JALVEDOR.CCMafia.Audio.SoundFXManager.Instance != null && !pSuppressErrorSound)
		{
			string e = "GenericError_1";
			JALVEDOR.CCMafia.Audio.SoundFXManager.Instance.PlaySoundFX(e);
		}
	}
}
