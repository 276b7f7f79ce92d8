/*
 * Describes a building's modifiable attributes: only damage absorption is offered, with a base
 * value of 1.
 */
using UnityEngine;
using JALVEDOR.CCMafia.Data;

namespace JALVEDOR.CCMafia.Skill
{
    /// <summary>
    /// Default attribute provider for buildings; only damage absorption can be modified.
    /// </summary>
    public class BasicBuildingAttributeProvider : IAttributeProvider
    {
        private static AttributeType[] attributeTypeArray;

        static BasicBuildingAttributeProvider()
        {
            attributeTypeArray = new AttributeType[]
                {
                    AttributeType.DamageAbsorption
                };
        }

        public BasicBuildingAttributeProvider()
        {
        }

        public AttributeType[] GetAvailableAttributes()
        {
            // Every instance returns the same static array object, so a change made through it is
            // seen by all callers.
            return attributeTypeArray;
        }

        public float GetAttribute(AttributeType pAttributeType)
        {
            // Returns 1 for any type asked for, not only DamageAbsorption.
            return 1f;
        }
    }
}
