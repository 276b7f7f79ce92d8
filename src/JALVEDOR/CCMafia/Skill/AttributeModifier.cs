/*
 * Tracks timed additive changes to one attribute and keeps their running sum in TotalModification.
 * AddModification stores each change with an absolute expiry timestamp and adds it to the sum at
 * once. Update drops expired entries and subtracts them, so the sum falls back only when Update is
 * called. Entries sit unordered in the first modifierCount slots of the array.
 */
using System;

using UnityEngine;

namespace JALVEDOR.CCMafia.Skill
{
    /// <summary>
    /// Holds timed additive changes to one attribute together with their running sum.
    /// </summary>
    public class AttributeModifier
    {
        struct Modifier
        {
            public float ExpireTimestamp  { get; private set; }
            public float Modification      { get; private set; }

            public Modifier(float pModification, float pExpireTime)
            {
                Modification = pModification;
                // Stored as an absolute time, so IsExpired needs one comparison. IsExpired is
                // strict, so an entry still counts at exactly its expiry time.
                ExpireTimestamp = Time.GetCurrentTimeStampSec() + pExpireTime;
            }

            public bool IsExpired()
            {
                return Time.GetCurrentTimeStampSec() > ExpireTimestamp;
            }

            public string GetDebugString()
            {
                string str = "[";
                str += Modification + ", ";
                str += ExpireTimestamp - Time.GetCurrentTimeStampSec() + ", ";
                str += "]";

                return str;
            }
        }

        /// <summary>
        /// Initial capacity of the modifier array; AddModification grows it when full.
        /// </summary>
        private const int MAX_MODIFIER_COUNT = 3;

        private Modifier[] modifiers;
        private int modifierCount;

        public AttributeModifier()
        {
            modifiers = new Modifier[MAX_MODIFIER_COUNT];
            modifierCount = 0;
            TotalModification = 0;
        }

        public float TotalModification { get; private set; }

        /// <returns> Whether or not there are any changes in the expired modifiers </returns>
        public bool Update()
        {
            Boolean expiryMet = false;
            for (int i = 0; i < modifierCount; ++i)
            {
                if (modifiers[i].IsExpired())
                {
                    TotalModification -= modifiers[i].Modification;

                    // Removal moves the last active entry into slot i, which keeps the used slots
                    // packed at the front without shifting; order is not preserved.
                    if (i != modifierCount - 1)
                    {
                        // Swap
                        modifiers[i] = modifiers[modifierCount - 1];
                    }
                    --modifierCount;

                    expiryMet = true;
                }
            }

            return expiryMet;
        }

        public void AddModification(float pModification, float pExpireTime)
        {
            // Grow the array when every slot holds an active modifier.
            if (modifierCount == modifiers.Length)
                Array.Resize(ref modifiers, modifiers.Length * 2);
            // Example: adding +5 for 10 s and then -2 for 3 s gives a total of 3. Once the second
            // entry expires, Update returns true and the total becomes 5. Capacity grows 3, 6, 12.
            modifiers[modifierCount] = new Modifier(pModification, pExpireTime);
            ++modifierCount;

            TotalModification += pModification;
        }

        public string GetDebugString()
        {
            // Each entry shows its modification and the seconds left until expiry.
            string str = "{";
            if (modifierCount > 0)
                str += modifiers[0].GetDebugString();
            for (int i = 1; i < modifierCount; ++i)
            {
                str += ", ";
                str += modifiers[i].GetDebugString();
            }

            str += "}";

            return str;
        }
    }
}
