/*
 * Shows the end-of-battle results screen: a victory or defeat title, a percentage readout, loot
 * totals and a row of skulls that explode when enough flames were earned. BattleResutlsFX holds
 * the three serializable display parts and the skulls, and runs them in two stages. SetData must
 * come first: it fills every part, stops the current music and picks the win or loss track. Play
 * then starts only the title tweens, and PlayPart2 starts the percent and loot fades, the chosen
 * music and the skulls. Each skull is handed PlayWallJiggle, so its explosion can shake the wall
 * tween owned by the title part.
 */
using UnityEngine;
using System;
using JALVEDOR.CCMafia.Data;
using JALVEDOR.NC;
using JALVEDOR.UI;

namespace JALVEDOR.CCMafia.UI
{
    public class BattleResutlsFX : MonoBehaviour
    {
            
        public GameObject UIRoot;
        public ResultsFX.ResultsTitleAndBacking TitleAndBacking;
        public ResultsFX.ResultsPercentDisplay PercentDisplay;
        public ResultsFX.ResultsLoot LootDisplay;
        /// <summary>
        /// Each skull compares the shared flame count from SetData against its own threshold when
        /// played.
        /// </summary>
        public SkullFX[] Skulls;
        
        /// <summary>
        /// Chosen in SetData and played only in PlayPart2, so SetData has to run before PlayPart2.
        /// </summary>
        private Audio.Music BattleWinMusic;
        private string currentBattleResultSoundFXId;
        
        private void Start()
        {
            // Sends this instance as the payload so listeners can get hold of it once it has
            // started.
            NotificationCenter.Instance.Notify<BattleResutlsFX>("JALVEDOR.NC.Manager.UI.BATTLE_RESULTS_FX_LOADED", this);
        }
        
        public void SetData(int pFlames,
                             int pProgress,
                             int pMoney,
                             int pBooze,
                             int pCred,
                             int pShards,
                             int pExp)
        {
            TitleAndBacking.SetDisplay(pFlames);
            PercentDisplay.SetDisplay(pProgress);
            
            // Stops the current music at once so the results track picked below starts from
            // silence when PlayPart2 plays it.
            Audio.MusicManager.Instance.Stop(0f);
            // Only zero flames picks the loss track; every other value picks the win track.
            if(pFlames == 0)
            {
               BattleWinMusic = Audio.Music.BattleLoss;    
            }
            else
            {
                BattleWinMusic = Audio.Music.BattleWin;   
            }
                        
            foreach(SkullFX skull in Skulls)
            {
                // PlayWallJiggle is passed as a callback so each exploding skull can shake the
                // wall at its jiggle frame.
                skull.SetData(pFlames, PlayWallJiggle);   
            }
            
            LootDisplay.SetDisplay(pMoney, pBooze, pCred, pShards, pExp);
        }
        
        public void Play()
        {
            // Only the title starts here; the percent, loot, music and skulls wait for PlayPart2.
            PlayPart1();
        }
        
        private void PlayPart1()
        {
            TitleAndBacking.Play();
        }
        
        public void PlayPart2()
        {
            PercentDisplay.Play();
            LootDisplay.Play();
            Audio.MusicManager.Instance.Play(BattleWinMusic, 0f, false);
            
            foreach(SkullFX skull in Skulls)
            {
                skull.Play();   
            }
        }
        
        private void PlayWallJiggle()
        {
            TitleAndBacking.JiggleWall();    
        }
        
        public void Destroy()
        {
            // With a GameObject argument this resolves to UnityEngine.Object.Destroy, removing the
            // whole UIRoot hierarchy rather than this component.
            Destroy(UIRoot);
        }
    }
    
    namespace ResultsFX
    {
        /// <summary>
        /// Serializable so Unity shows the title sprite and its tweens as nested fields on the
        /// owning component.
        /// </summary>
        [Serializable]
        public class ResultsTitleAndBacking
        {    
            [SerializeField]
            public UISprite TitleSprite;
            
            [SerializeField]
            public TweenScale[] ScaleTweens;
            public TweenPosition TitlePositionTween;
            
            public TweenPosition WallJiggleTween;
                        
            private string victorySpriteName = "victory";
            private string defeatSpriteName = "failure";
                    
            
            public void SetDisplay(int pFlames)
            {
                // Positive flames show the victory sprite; zero or negative flames show the defeat
                // sprite.
                TitleSprite.spriteName = pFlames > 0 ? victorySpriteName : defeatSpriteName;
                // MakePixelPerfect sizes the sprite to the chosen image before its scale is
                // zeroed.
                TitleSprite.MakePixelPerfect();
                // Zero scale keeps the title hidden until Play runs the scale tweens.
                TitleSprite.transform.localScale = Vector3.zero;
            }
            
            public void Play()
            {
                foreach(TweenScale tween in ScaleTweens)
                {
                    // Rewinding before enabling lets the tweens replay from the start on every
                    // call to Play.
                    tween.ResetToBeginning();
                    tween.enabled = true;
                }
                
                TitlePositionTween.ResetToBeginning();
                TitlePositionTween.enabled = true;
            }
            
            public void JiggleWall()
            {
                WallJiggleTween.ResetToBeginning();
                WallJiggleTween.enabled = true;
            }
        }
        
        [Serializable]
        public class ResultsPercentDisplay
        {
            /// <summary>
            /// Each sprite is given half its pixel width in the row, so glyphs sit closer together
            /// than their full width.
            /// </summary>
            private const float spacingFactor = 0.5f;
            
            [SerializeField]
            public UISprite PercentSprite;
            
            [SerializeField]
            public UISprite DigitSpriteOne;
            
            [SerializeField]
            public UISprite DigitSpriteTwo;
            
            [SerializeField]
            public UISprite DigitSpriteThree;
            
            [SerializeField]
            public TweenAlpha[] FadeInTweens;
            
            /// <summary>
            /// Indexed by digit value 0 through 9; SetNumber reads the entry at the digit itself.
            /// </summary>
            private string[] redSpriteNames = new string[] {"neon__0001_0", 
                                                                     "neon__0010_1", 
                                                                     "neon__0009_2", 
                                                                     "neon__0008_3", 
                                                                     "neon__0007_4", 
                                                                     "neon__0006_5",
                                                                     "neon__0005_6", 
                                                                     "neon__0004_7", 
                                                                     "neon__0003_8", 
                                                                     "neon__0002_9"  
                                                                   };
                                                                   
            /// <summary>
            /// Holds only the entries for 0 and 1, which is all the 100 case needs.
            /// </summary>
            private string[] greenSpriteNames = new string[] {"neongreen__0001_0", 
                                                                      "neongreen__0010_1", 
                                                                   };
            
            private string redPercentSpriteName = "neon__0000_percent";
            private string greenPercentSpriteName = "neongreen__0000_percent";
            
            public void SetDisplay(int pAmount)
            {
                int value = 0;
                
                // Clamping keeps the value at three digits at most and every digit in range; 130
                // shows as 100 and -5 as 0.
                value = Mathf.Clamp(pAmount, 0, 100);
                
                // 100 is the only green value and the only one using all three digit sprites, as
                // 1, 0, 0.
                if(value == 100)
                {
                    Set(greenPercentSpriteName, greenSpriteNames, 1, 0, 0);
                    // Only the visible sprites are passed on, so the row is centred on what is
                    // actually shown.
                    SetPositions(new UISprite[] {DigitSpriteOne, DigitSpriteTwo, DigitSpriteThree, PercentSprite});
                }
                else if(value >= 10)
                {
                    // Two digits: 47 gives tens 4 and ones 7, and -1 hides the hundreds sprite.
                    Set(redPercentSpriteName, redSpriteNames, -1, value / 10, value % 10);
                    SetPositions(new UISprite[] {DigitSpriteTwo, DigitSpriteThree, PercentSprite});
                }
                else
                {
                    // One digit: the hundreds and tens sprites are hidden and only the last digit
                    // sprite is used.
                    Set(redPercentSpriteName, redSpriteNames, -1, -1, value);
                    SetPositions(new UISprite[] {DigitSpriteThree, PercentSprite});
                }
            }
            
            public void Play()
            {
                foreach(TweenAlpha tween in FadeInTweens)
                {
                    tween.ResetToBeginning();
                    tween.enabled = true;
                }
            }
            
            /// <summary>
            /// Sets sprite names and native sizes; it has to run before SetPositions, which reads
            /// the widths MakePixelPerfect produces.
            /// </summary>
            private void Set(string pPercentSpriteName, string[] pSpriteNames, int pValue1, int pValue2, int pValue3)
            {
                PercentSprite.spriteName = pPercentSpriteName;
                PercentSprite.MakePixelPerfect();
                
                SetNumber(DigitSpriteOne, pSpriteNames, pValue1);
                SetNumber(DigitSpriteTwo, pSpriteNames, pValue2);
                SetNumber(DigitSpriteThree, pSpriteNames, pValue3);
            }
            
            private void SetNumber(UISprite pNumber, string[] pSpriteNames, int pValue)
            {
                // A negative value marks the digit as unused, so its sprite is hidden instead of
                // indexing the array.
                if(pValue >= 0)
                {
                    pNumber.spriteName = pSpriteNames[pValue];
                    pNumber.MakePixelPerfect();
                    
                    NGUITools.SetActive(pNumber.gameObject, true);
                }
                else
                    NGUITools.SetActive(pNumber.gameObject, false);
            }
            
            /// <summary>
            /// Places the sprites left to right, centred on x = 0, each at the middle of its scaled
            /// slot. With scaled widths 20, 20 and 15 the half-total is 27.5, giving centres -17.5,
            /// 2.5 and 20.
            /// </summary>
            private void SetPositions(UISprite[] pSprites)
            {
                float totalWidth = 0;
                
                foreach(UISprite sprite in pSprites)
                {
                    totalWidth += sprite.width * spacingFactor;
                }
                
                // From here totalWidth is the distance from the centre to the left edge of the
                // next unplaced slot.
                totalWidth /= 2;
                
                foreach(UISprite sprite in pSprites)
                {
                    sprite.gameObject.transform.localPosition = new Vector3(-(totalWidth - ((sprite.width * spacingFactor)/2)), 0, 0);
                    // Shrinks the remaining width by this slot; it goes negative once past the
                    // centre, which still gives the right positions.
                    totalWidth -= sprite.width * spacingFactor;
                }
            }
        }
        
        [Serializable]
        public class ResultsLoot
        {
            [SerializeField]
            public UILabel MoneyLabel;
            [SerializeField]
            public UILabel BoozeLabel;
            [SerializeField]
            public UILabel CredLabel;
            [SerializeField]
            public UILabel ShardLabel;
            [SerializeField]
            public UILabel ExpLabel;
            
            [SerializeField]
            public TweenAlpha[] FadeInTweens;
            
            public void SetDisplay(int pMoney, int pBooze, int pCred, int pShards, int pExp)
            {
                // "N0" groups thousands with no decimals using the current culture, so 12345
                // becomes "12,345" under en-US.
                MoneyLabel.text = pMoney.ToString("N0");
                BoozeLabel.text = pBooze.ToString("N0");
                CredLabel.text = pCred.ToString("N0");
                ShardLabel.text = pShards.ToString("N0");
                ExpLabel.text = "Exp: "+ pExp.ToString("N0");
            }
            
            public void Play()
            {
                foreach(TweenAlpha tween in FadeInTweens)
                {
                    tween.ResetToBeginning();
                    tween.enabled = true;
                }
            }
        }
    }
}
