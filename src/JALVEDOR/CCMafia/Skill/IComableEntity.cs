/*
 * Entities that accept a coma spell, given only its duration as a float.
 */
namespace JALVEDOR.CCMafia.Skill
{
    public interface IComableEntity
    {
        void ReceiveComaSpell(float pDuration);
    }
}
