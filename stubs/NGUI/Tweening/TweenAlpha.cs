// Stand-in for NGUI's TweenAlpha: tweens the alpha of the widget or panel on its object (or under it).
public class TweenAlpha : UITweener
{
	/// <summary>Alpha at the start.</summary>
	public float from = 1f;

	/// <summary>Alpha at the end.</summary>
	public float to = 1f;

	protected override void Apply(bool pAtEnd)
	{
		UIRect aRect = GetComponentInChildren<UIRect>();
		if (aRect != null)
		{
			aRect.alpha = pAtEnd ? to : from;
		}
	}
}
