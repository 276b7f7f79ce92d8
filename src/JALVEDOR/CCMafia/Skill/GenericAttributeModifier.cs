/*
 * Applies timed percentage changes to the attributes an IAttributeProvider exposes and reports
 * them through events. Each exposed attribute gets its own AttributeModifier. The effective value
 * is the provider's base value plus that modifier's running sum, never below zero. ModifyAttribute
 * adds a change and raises AttributeModified with before and after values. Update removes expired
 * changes and raises AttributeModificationExpired, and until it runs, expired changes still count.
 */
using System.Text;

namespace JALVEDOR.CCMafia.Skill
{
    public class GenericAttributeModifier : IAttributeModifier
    {
        /// <summary>
        /// ModifyAttribute uses this in place of any negative duration, but the event still reports
        /// the caller's negative value.
        /// </summary>
        private const int DURATION_LONGER_THAN_A_BATTLE = 1000000; // 1M seconds

        public event System.Action<float, float, AttributeType, float> AttributeModified;
        public event System.Action<float, float, AttributeType> AttributeModificationExpired;

        public IAttributeProvider AttributeProvider { get { return attributeProvider; } }

        public GenericAttributeModifier(IAttributeProvider pAttributeProvider)
        {
            modifiersCollection = new System.Collections.Generic.Dictionary<AttributeType, AttributeModifier>();
            SetAttributeProvider(pAttributeProvider);
        }

        public void SetAttributeProvider(IAttributeProvider pAttributeProvider)
        {
            // Changing the provider discards every active change. A type the provider lists twice
            // makes Dictionary.Add throw.
            modifiersCollection.Clear();

            attributeProvider = pAttributeProvider;
            attributesToModify = attributeProvider.GetAvailableAttributes();
            for (int i = 0; i < attributesToModify.Length; ++i)
            {
                modifiersCollection.Add(attributesToModify[i], new AttributeModifier());
            }
        }

        public virtual void Update()
        {
            for (int i = 0; i < attributesToModify.Length; ++i)
            {
                UpdateAttribute(attributesToModify[i]);
            }
        }

        public void ModifyAttribute(AttributeType pAttributeType, float pPercentage, float pDuration)
        {
            // Types the provider does not expose are ignored, with no event.
            if (modifiersCollection.ContainsKey(pAttributeType))
            {
                float prevAttribute = GetModifiedAttribute(pAttributeType);

                AttributeModifier modifier = modifiersCollection[pAttributeType];
                float durationToUse = pDuration;
                if (durationToUse < 0)
                    durationToUse = DURATION_LONGER_THAN_A_BATTLE;
                // The change is a fraction of the base value, not of the current modified value.
                // Example: attack 100 with pPercentage 0.2 adds 20, giving 120, and a second 0.2
                // adds another 20, giving 140.
                modifier.AddModification(attributeProvider.GetAttribute(pAttributeType) * pPercentage, durationToUse);

                float newAttribute = GetModifiedAttribute(pAttributeType);

                OnAttributeModified(prevAttribute, newAttribute, pAttributeType, pDuration);
            }
        }

        public bool CanModifyAttribute(AttributeType pAttributeType)
        {
            return modifiersCollection.ContainsKey(pAttributeType);
        }

        public float GetModifiedAttribute(AttributeType pAttributeType)
        {
            AttributeModifier modifier = modifiersCollection[pAttributeType];
            // Clamped at zero: base 10 with changes summing to -15 yields 0, but the sum stays
            // -15, so a later expiry can raise the value again. An unexposed type throws from the
            // dictionary indexer.
            return UnityEngine.Mathf.Max(modifier.TotalModification + attributeProvider.GetAttribute(pAttributeType), 0f);
        }

        private void UpdateAttribute(AttributeType pAttributeType)
        {
            // Read before the expiry pass so the event carries the value as it was before removal.
            float prevAttribute = GetModifiedAttribute(pAttributeType);

            AttributeModifier modifier = modifiersCollection[pAttributeType];
            bool expired = modifier.Update();

            if (expired)
            {
                float newAttribute = GetModifiedAttribute(pAttributeType);

                OnAttributeModificationExpired(prevAttribute, newAttribute, pAttributeType);
            }
        }

        protected void OnAttributeModified(float pPreviousValue, float pAfterValue, AttributeType pAttributeType, float pDuration)
        {
            if (AttributeModified != null)
            {
                AttributeModified(pPreviousValue, pAfterValue, pAttributeType, pDuration);
            }
        }

        protected void OnAttributeModificationExpired(float pPreviousValue, float pAfterValue, AttributeType pAttributeType)
        {
            if (AttributeModificationExpired != null)
            {
                AttributeModificationExpired(pPreviousValue, pAfterValue, pAttributeType);
            }
        }

        public string GetDebugString()
        {
            StringBuilder builder = new StringBuilder();

            builder.Append("[ ");
            for (int i = 0; i < attributesToModify.Length; ++i)
            {
                AttributeType attributeType = attributesToModify[i];
                float modifiedAttribute = GetModifiedAttribute(attributeType);
                float attribute = AttributeProvider.GetAttribute(attributeType);

                builder.Append("(");
                builder.Append(attributeType.ToString());
                builder.Append(": ");
                builder.Append(attribute);
                builder.Append(" -> ");
                builder.Append(modifiedAttribute);
                builder.Append(")");

                if (i < attributesToModify.Length - 1)
                {
                    builder.Append(", ");
                }
            }
            builder.Append(" ]");

            return builder.ToString();
        }

        /// <summary>
        /// SetAttributeProvider keeps this in step with attributesToModify and the modifier
        /// dictionary.
        /// </summary>
        protected IAttributeProvider attributeProvider;

        private System.Collections.Generic.Dictionary<AttributeType, AttributeModifier> modifiersCollection;

        private AttributeType[] attributesToModify;
    }
}
