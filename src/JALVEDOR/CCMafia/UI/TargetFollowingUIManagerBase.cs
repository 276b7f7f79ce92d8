/*
 * Positions HUD elements over world targets by projecting each target into the viewport and
 * mapping the result onto HUD local coordinates. It can also scale an element by its distance from
 * the camera. Items register each frame, and LateUpdate drops any that are disposed or lost their
 * target or transform, places the rest, then empties the list. UpdateSingleItem applies the same
 * math to one item immediately.
 */
using UnityEngine;
using System.Collections.Generic;

namespace JALVEDOR.CCMafia.UI
{
    public class TargetFollowingUIManagerBase: MonoBehaviour 
    {
        [SerializeField]
        protected Transform HUDRoot;
        protected float uiScale;
        [SerializeField]
        protected Camera HUDCamera;

        private List<TargetFollowingUI.TargetFollowingUIData> registeredItems = new List<TargetFollowingUI.TargetFollowingUIData>();

        protected virtual void Awake()
        {
            // Reciprocal of the HUD root's x scale, for example 0.002 gives 500.
            uiScale = 1f/HUDRoot.localScale.x;
        }
        
        //We expose this function in case we want the UI to update right away.
        public void UpdateSingleItem(TargetFollowingUI.TargetFollowingUIData pData)
        {
            float scalePivot = 1;
            if (pData.zoomProperties != null)
            {
                // Closer targets get larger elements: a pivot of 10 at distance 20 gives 0.5,
                // which clamps to 0.6 with a minimum of 0.6, then a base scale of 1.5 gives 0.9.
                scalePivot = pData.zoomProperties.ScalePivot/Vector3.Distance(pData.targetsCamera.transform.position, pData.target.position);
                scalePivot = Mathf.Clamp(scalePivot, pData.zoomProperties.ScaleMinClamp, pData.zoomProperties.ScaleMaxClamp);
                scalePivot *= pData.zoomProperties.BaseScale;
                
                pData.cachedTransform.localScale = new Vector3(scalePivot, scalePivot, scalePivot);
            }

            Vector3 screenPos = pData.targetsCamera.WorldToViewportPoint(pData.target.position + pData.spaceOffsets);

            // Viewport coordinates run 0 to 1, so subtracting 0.5 centres them. A viewport x of
            // 0.75 on a HUD 1000 wide gives 250. Screen offsets are multiplied by the scale so
            // they shrink with the element; without zoom properties the factor is 1.
            float x = (((screenPos.x - 0.5f) * pData.hudWidth) + (pData.screenOffsets.x * (scalePivot)));
            float y = (((screenPos.y - 0.5f) * pData.hudHeight) + (pData.screenOffsets.y * (scalePivot)));
            
            pData.cachedTransform.localPosition = new Vector3(x, y, 0);
            pData.cachedTransform.hasChanged = false;
        }

        public void RegisterForGroupUpdate(TargetFollowingUI.TargetFollowingUIData pData)
        {
            registeredItems.Add(pData);
        }
        
        protected virtual void LateUpdate()
        {
            // Removes entries that are disposed or whose target or transform is gone, so the loop
            // below never dereferences them.
            registeredItems.RemoveAll((TargetFollowingUI.TargetFollowingUIData x) => 
            { 
                return x.isDisposed || x.target == null || x.cachedTransform == null;
            });
            
            float distance, scaleFactor; 
            Vector3 screenPos;

            for (int i = 0; i < registeredItems.Count; i++)
            {
                
                distance = Vector3.Distance(registeredItems[i].targetsCamera.transform.position, registeredItems[i].target.position);
                scaleFactor = 1f; 
				
				if (registeredItems[i].zoomProperties != null)
                {
                    scaleFactor = registeredItems[i].zoomProperties.ScalePivot/distance;
                    scaleFactor = Mathf.Clamp(scaleFactor, registeredItems[i].zoomProperties.ScaleMinClamp, registeredItems[i].zoomProperties.ScaleMaxClamp);  
                    scaleFactor *= registeredItems[i].zoomProperties.BaseScale;
                    
                    registeredItems[i].cachedTransform.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
                }
               
                screenPos = registeredItems[i].targetsCamera.WorldToViewportPoint(registeredItems[i].target.position + registeredItems[i].spaceOffsets);
                
                float x = (((screenPos.x - 0.5f) * registeredItems[i].hudWidth) + (registeredItems[i].screenOffsets.x * (scaleFactor)));
                float y = (((screenPos.y - 0.5f) * registeredItems[i].hudHeight) + (registeredItems[i].screenOffsets.y * (scaleFactor)));

                registeredItems[i].cachedTransform.localPosition = new Vector3(x, y, 0);              
                registeredItems[i].ResetChanged();
            }
            // The list is emptied every frame, so an item must register again each frame to keep
            // following its target.
            registeredItems.Clear();
        }

        protected virtual void OnDestroy()
        {
        }
    }
}
