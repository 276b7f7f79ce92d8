/*
 * Exposes an entity's IAttributeModifier, through which its attributes are changed.
 */
using JALVEDOR.CCMafia.Skill;

namespace JALVEDOR.CCMafia.Skill
{
    public interface IAttributeModifiableEntity
    {
        IAttributeModifier AttributeModifier { get; }
    }
}
