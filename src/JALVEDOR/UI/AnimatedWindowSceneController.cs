using UnityEngine;
using System;

namespace JALVEDOR.UI
{
/**
 *  This scene controller manages the animation when a window is opened or closed.
 **/
public class AnimatedWindowSceneController:WindowSceneController
{
  	/// <summary>
  	/// Root object that subclasses animate.
  	/// </summary>
  	public GameObject animatedRoot;

	
	#region Animation transition methods
	/* You may override these entirely, but you should follow the same process of calling the
	 * onAnimationFinished delegate when the animation is done.
	 */

	/**
	 * Implement your custom animation in an overridden version of these methods.
	 **/
	public override void BeginShowAnimation(Action onAnimationFinished)
	{
		// The base version finishes immediately, with no animation; overrides must still call
		// onAnimationFinished when they are done.
		ShowAnimationFinished();		
		onAnimationFinished();
		return;
	}
	
	public override void BeginHideAnimation(Action onAnimationFinished)
	{
		HideAnimationFinished();
		onAnimationFinished();
		return;
	}
	
	

 	/**
	 *  Override this method to get a callback when the animation finishes.
	 **/
	protected virtual void ShowAnimationFinished()
	{
		
	}
	
	/**
	 *  Override this method to get a callback when the animation finishes.
	 **/
	protected virtual void HideAnimationFinished()
	{
		
	}
	
	#endregion
}
}
