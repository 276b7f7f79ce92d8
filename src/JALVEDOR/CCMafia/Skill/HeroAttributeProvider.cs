/*
 * Supplies a hero's base attack power, attack interval, damage absorption and moving speed, taken
 * from its hero data.
 */
using UnityEngine;
using JALVEDOR.CCMafia.Data;

namespace JALVEDOR.CCMafia.Skill
{
    public class HeroAttributeProvider : IAttributeProvider
    {
        /// <summary>
        /// Read on every GetAttribute call, so no value is cached here.
        /// </summary>
        public JALVEDOR.CCMafia.Data.HeroData heroData;
        public HeroAttributeProvider(JALVEDOR.CCMafia.Data.HeroData pHeroData)
        {
            heroData = pHeroData;
        }

        static HeroAttributeProvider()
        {
            // GenericAttributeModifier builds modifiers only for the types in this list.
            attributeTypeArray = new AttributeType[]
                {
                    AttributeType.AttackingPower,
                    AttributeType.AttackInterval,
                    AttributeType.DamageAbsorption,
                    AttributeType.MovingSpeed
                };
        }

        private static AttributeType[] attributeTypeArray;

        public AttributeType[] GetAvailableAttributes()
        {
            return attributeTypeArray;
        }

        public float GetAttribute(AttributeType pAttributeType)
        {
            float returnValue = 0f;
            switch (pAttributeType)
            {
                case AttributeType.AttackingPower:
                    returnValue = heroData.Attack;
                    break;
                case AttributeType.AttackInterval:
                    returnValue = heroData.AttackSpeed;
                    break;
                // Damage absorption has a fixed base of 1 rather than coming from heroData.
                case AttributeType.DamageAbsorption:
                    returnValue = 1f;
                    break;
                case AttributeType.MovingSpeed:
                    returnValue = heroData.MoveSpeed;
                    break;
            }

            // Any type outside the four cases returns 0.
            return returnValue;
        }
    }
}
