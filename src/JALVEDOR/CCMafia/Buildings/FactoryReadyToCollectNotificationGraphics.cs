/*
 * Drives a clickable ready-to-collect marker. ShowNotification toggles both the marker object and
 * this component, which turns off Update; while enabled, Update bobs the marker up and down on a
 * sine wave. A click raises NotificationWidgetClicked, hides the marker and shows ClickEffect for
 * two seconds.
 */
using System;
using System.Collections;
using UnityEngine;

namespace JALVEDOR.CCMafia.Buildings
{
	public class FactoryReadyToCollectNotificationGraphics : MonoBehaviour
	{
		public event Action NotificationWidgetClicked;
	
		public float RotationSpeed = 360f;	
		public float WaveSpeed = 1.0f;
		public float WaveLength = 1.0f;
		
		public UnityEngine.GameObject notificationGraphics;
		public ParticleSystem ClickEffect;
		
		public UIDelegateEvents delegateEvents;
		
		private Transform notificationTransform = null;
		private Vector3 notificationInitialPosition = Vector3.zero;

		private Transform NotificationTransform
		{
			get 
			{
				if (notificationTransform == null)
					notificationTransform = notificationGraphics.transform;
				
				return notificationTransform;
			}
		}

		private void Awake()
		{
            delegateEvents.OnClickEvent += OnWidgetClicked;
			
			ShowNotification(false);
		}

		private void OnWidgetClicked()
		{
			if(NotificationWidgetClicked != null)
			{
				NotificationWidgetClicked();
			}
			
			// Only the marker object is hidden; the component stays enabled.
			notificationGraphics.SetActive(false);
			StartCoroutine(ShowClickEffect());
		}
		
		void Update() 
		{
			//calculate the new height / position of the waving object
			var cpos = Mathf.Sin((Time.time + NotificationTransform.position.x + NotificationTransform.position.z) * WaveSpeed) * WaveLength;
			
			//assign the new position
			var vpos = notificationInitialPosition;
			// The local position becomes (0, cpos, 0) because the initial position stays zero. The
			// phase uses the world X and Z, so markers in different places bob out of step.
			vpos.y = cpos;
			NotificationTransform.localPosition = vpos;
		}

		public void ShowNotification(bool pShowIt)
		{
			notificationGraphics.SetActive(pShowIt);
			enabled = pShowIt;
		}

		public IEnumerator ShowClickEffect()
		{
			if (ClickEffect != null)
			{
				ClickEffect.gameObject.SetActive(true);
				yield return new WaitForSeconds(2f);
				ClickEffect.gameObject.SetActive(false);
			}
		}
	}
}
