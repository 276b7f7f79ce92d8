namespace JALVEDOR.CCMafia.Skill
{
    /// <summary>
    /// Gives attribute values; GetAvailableAttributes lists the ones it supports.
    /// </summary>
    public interface IAttributeProvider
    {
        /// <summary>
        /// May provide attributes to modify such as <seealso cref="AttributeType.AttackInterval"/> and <seealso cref="AttributeType.MovingSpeed"/>.
        /// To be used by the <see cref="IAttributeModifier"/> interface.
        /// </summary>
        AttributeType[] GetAvailableAttributes();

        float GetAttribute(AttributeType pAttributeType);
    }
}
