namespace JALVEDOR.CCMafia.Skill
{
    /// <summary>
    /// Gives attribute values; GetAvailableAttributes lists the ones it supports.
    /// </summary>
    public interface IAttributeProvider
    {
        float GetAttribute(AttributeType pAttributeType);

        AttributeType[] GetAvailableAttributes();
    }
}
