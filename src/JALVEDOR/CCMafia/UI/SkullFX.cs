/*
 * Animates one skull on the battle results screen. If the flame count given in SetData reaches
 * this skull's FlamesNeeded, Play starts a frame-based sequence of explosion, flash, smoke and a
 * flaming skull, and then a bobbing tween. Update turns the time elapsed after ExplosionDelay into
 * a frame number. UpdateFrame then steps one frame at a time up to that number, so no frame's
 * event is skipped, and runs the callback from SetData at the jiggle frame. SetData must be called
 * before Play, since it stores the flame count and the callback.
 */
using UnityEngine;

namespace JALVEDOR.CCMafia.UI
{
    public class SkullFX : MonoBehaviour
    {        
        /// <summary>
        /// Minimum flame count for this skull to explode; with 2 flames, skulls needing 1 and 2
        /// explode and one needing 3 stays plain.
        /// </summary>
        public int FlamesNeeded;
        /// <summary>
        /// Seconds after Play before frame counting starts, which lets skulls go off one after
        /// another.
        /// </summary>
        public float ExplosionDelay = 0;
        
        private int flamesObtained = 0;
        
        private const int FRAME_COUNT = 24;
        /// <summary>
        /// 24 frames at 0.05 s span 1.2 s, the same length Update waits before stopping.
        /// </summary>
        private const float FRAME_TIME = 0.05f;
        private const int EXPLODE_START = 2;
        private const int SMOKE_START = 7;
        
        private float playTime = 0;
        private bool isPlaying = false;
        
        /// <summary>
        /// Entry i is shown at frame EXPLODE_START + i, so these 11 entries cover frames 2 to 12
        /// and the explosion hides at frame 13.
        /// </summary>
        private string[] explosionSpriteNames = new string[] {"explosion0000", 
                                                    "explosion0001",
                                                    "explosion0001",
                                                    "explosion0002",
                                                    "explosion0003",
                                                    "explosion0004",
                                                    "explosion0005",
                                                    "explosion0006",
                                                    "explosion0007",
                                                    "explosion0008",
                                                    "explosion0009"
                                                };
        
        private const int EXPLODE2_FRAME = 4;
        
        public UISprite Skull;
        public UISprite FlamingSkull;
        
        public UISprite Explosion;
        public UISprite Explosion2;
        
        /// <summary>
        /// Shown from SMOKE_START, these 15 entries cover frames 7 to 21, and the smoke hides at
        /// frame 22.
        /// </summary>
        private string[] smokeSpriteNames = new string[] {"smoke0000", 
                                                    "smoke0001",
                                                    "smoke0002",
                                                    "smoke0003",
                                                    "smoke0004",
                                                    "smoke0005",
                                                    "smoke0006",
                                                    "smoke0007",
                                                    "smoke0008",
                                                    "smoke0009",
                                                    "smoke0010",
                                                    "smoke0011",
                                                    "smoke0009",
                                                    "smoke0012",
                                                    "smoke0013"
                                                };
        
        public UISprite Smoke;
        
        private const int FLAMESKULL_FRAME = 8;
        
        public TweenPosition BobTween;
        
        private const int JIGGLE_FRAME = 8;
        private System.Action jiggleWall = null;
        
        public void SetData(int pFlames, System.Action pJiggleCallback)
        {
            flamesObtained = pFlames;
            NGUITools.SetActive(Skull.gameObject, false);
            NGUITools.SetActive(FlamingSkull.gameObject, false);
            NGUITools.SetActive(Explosion.gameObject, false);
            NGUITools.SetActive(Explosion2.gameObject, false);
            NGUITools.SetActive(Smoke.gameObject, false);
            
            BobTween.enabled = false;
            
            currentFrame = 0;
            
            jiggleWall = pJiggleCallback;
        }
        
        public void Play()
        {
            NGUITools.SetActive(Skull.gameObject, true);
            NGUITools.SetActive(FlamingSkull.gameObject, false);
            NGUITools.SetActive(Explosion.gameObject, false);
            NGUITools.SetActive(Explosion2.gameObject, false);
            NGUITools.SetActive(Smoke.gameObject, false);
            
            BobTween.ResetToBeginning();
            BobTween.enabled = false;
            
            // Below the threshold the plain skull is shown and nothing animates.
            if(flamesObtained >= FlamesNeeded)
            {
                isPlaying = true;
                playTime = 0;
                currentFrame = 0;
            }
        }
        
        /// <summary>
        /// Number of frames already processed; SetData and Play reset it to 0.
        /// </summary>
        private int currentFrame = 0;
        private void Update()
        {
            if(isPlaying)
            {
                playTime += RealTime.deltaTime;
                
                if(playTime >= ExplosionDelay)
                {
                    // Stops only once the full 1.2 s has passed and the last frame, 23, has been
                    // processed, then starts the bob.
                    if(playTime >= 1.2f + ExplosionDelay && currentFrame >= (FRAME_COUNT - 1))
                    {
                        isPlaying = false;
                        BobTween.enabled = true;
                    }
                    else
                    {
                        float playTimeAfterDelay = playTime - ExplosionDelay;
                        // With ExplosionDelay 0.3 and playTime 0.52, 0.22 s have passed, giving
                        // frame 4; the cap keeps the frame at 23 or below.
                        int frame = (int)((playTimeAfterDelay / FRAME_TIME));
                        frame = Mathf.Min(frame, (FRAME_COUNT - 1));
                        if(currentFrame != frame)
                            UpdateFrame(frame);
                    }
                }
            }
        }
        
        private void UpdateFrame(int pFrame)
        {
            // Advances by exactly one frame whatever pFrame is, so every threshold below is hit on
            // its own frame.
            currentFrame++;
            if(currentFrame >= EXPLODE_START)
            {
                if(currentFrame == EXPLODE_START)
                {
                    NGUITools.SetActive(Explosion.gameObject, true);
                    Explosion.spriteName = explosionSpriteNames[0];
                }
                else if(currentFrame - EXPLODE_START < explosionSpriteNames.Length)
                {
                    Explosion.spriteName = explosionSpriteNames[currentFrame - EXPLODE_START];
                }
                else if(Explosion.gameObject.activeSelf)
                {
                    NGUITools.SetActive(Explosion.gameObject, false);
                }
            }
            
            // Explosion2 is visible only on frame 4 and is hidden on the next processed frame.
            if(currentFrame == EXPLODE2_FRAME)
            {
                NGUITools.SetActive(Explosion2.gameObject, true);
            }
            else if(Explosion2.gameObject.activeSelf)
            {
                NGUITools.SetActive(Explosion2.gameObject, false);
            }
            
            if(currentFrame >= SMOKE_START)
            {
                if(currentFrame == SMOKE_START)
                {
                    NGUITools.SetActive(Smoke.gameObject, true);
                    Smoke.spriteName = smokeSpriteNames[0];
                }
                else if(currentFrame - SMOKE_START < smokeSpriteNames.Length)
                {
                    Smoke.spriteName = smokeSpriteNames[currentFrame - SMOKE_START];
                }
                else if(Smoke.gameObject.activeSelf)
                {
                    NGUITools.SetActive(Smoke.gameObject, false);
                }
            }
            
            if(currentFrame == FLAMESKULL_FRAME)
            {
                NGUITools.SetActive(FlamingSkull.gameObject, true);
            }
            
            // Frame 8 is also when the flaming skull appears, so the callback runs as it lights.
            if(currentFrame == JIGGLE_FRAME && jiggleWall != null)
            {
                jiggleWall();
            }
            
            // Recursion catches up when a long frame jumps several steps; it goes at most 23 calls
            // deep since pFrame is capped.
            if(currentFrame < pFrame)
            {
                UpdateFrame(pFrame);
            }
        }
    }
}
