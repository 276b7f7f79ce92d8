/*
 * Supplies a soldier's base attribute values to the attribute modifier. Attack comes from the
 * level data, attack interval and moving speed come from the soldier data, and absorption is a
 * fixed 1.
 */
using JALVEDOR.CCMafia.Data;

namespace JALVEDOR.CCMafia.Skill
{
    public class SoldierAtributeProvider : IAttributeProvider
    {
        private SoldierData soldierData;
        private SoldierLevelData levelData;

        public SoldierAtributeProvider(SoldierData pSoldierData, SoldierLevelData pLevelData)
        {
            this.soldierData = pSoldierData;
            this.levelData = pLevelData;
        }

        /// <summary>
        /// The array is static and returned directly, so every provider hands out the same
        /// instance.
        /// </summary>
        private static AttributeType[] attributeTypeArray = { AttributeType.AttackingPower, AttributeType.AttackInterval, AttributeType.DamageAbsorption, AttributeType.MovingSpeed };
        public AttributeType[] GetAvailableAttributes()
        {
            return attributeTypeArray;
        }

        public float GetAttribute(AttributeType pAttributeType)
        {
            // Any attribute type outside the four handled below returns 0.
            float outputValue = 0;
            switch (pAttributeType)
            {
                case AttributeType.AttackingPower:
                    outputValue = levelData.Attack;
                    break;
                case AttributeType.AttackInterval:
                    outputValue = soldierData.Attack_Speed;
                    break;
                case AttributeType.DamageAbsorption:
                    outputValue = 1;
                    break;
                case AttributeType.MovingSpeed:
                    outputValue = soldierData.Move_Speed;
                    break;
            }
            
            return outputValue;
        }
    }
}
