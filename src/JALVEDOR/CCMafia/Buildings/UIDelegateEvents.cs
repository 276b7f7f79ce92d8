using System;
using UnityEngine;

namespace JALVEDOR.CCMafia.Buildings
{
	/// <summary>
	/// Turns the NGUI click message this object receives into an event.
	/// </summary>
	public class UIDelegateEvents : MonoBehaviour
	{
		public event Action OnClickEvent;

		private void OnClick()
		{
			if (OnClickEvent != null)
			{
				OnClickEvent();
			}
		}
	}
}
