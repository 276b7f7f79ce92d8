/*
 * Timed percentage changes to AttributeType values: ModifyAttribute takes a type, a percentage and
 * a duration, GetModifiedAttribute reads the result, and two events announce a change and its
 * expiry.
 */
using System;

namespace JALVEDOR.CCMafia.Skill
{
    public interface IAttributeModifier
    {
        event Action<float, float, AttributeType, float> AttributeModified;

        event Action<float, float, AttributeType> AttributeModificationExpired;

        void ModifyAttribute(AttributeType pAttributeType, float pPercentage, float pDuration);

        bool CanModifyAttribute(AttributeType pAttributeType);

        float GetModifiedAttribute(AttributeType pAttributeType);

        IAttributeProvider AttributeProvider { get; }
    }
}
