/*
 * Supplies a defence tower's base attack power and attack interval from its level data, plus a
 * fixed absorption of 1, for the attribute modifier.
 */
using JALVEDOR.CCMafia.Data;

namespace JALVEDOR.CCMafia.Skill
{
    public class TowerAttributeProvider : IAttributeProvider
    {
        private TowerBuildingLevelData towerLevelData;

        public TowerAttributeProvider( TowerBuildingLevelData pTowerLevelData )
        {
            this.towerLevelData = pTowerLevelData;
        }

        /// <summary>
        /// Unlike the soldier provider, no moving-speed attribute is offered, and asking for one
        /// yields 0 from the switch below.
        /// </summary>
        private static AttributeType[] attributeTypeArray = { AttributeType.AttackingPower, AttributeType.AttackInterval, AttributeType.DamageAbsorption };
        public AttributeType[] GetAvailableAttributes()
        {
            return attributeTypeArray;
        }

        public float GetAttribute(AttributeType pAttributeType)
        {
            float outputValue = 0;
            switch (pAttributeType)
            {
                case AttributeType.AttackingPower:
                    outputValue = towerLevelData.DefenseAttack;
                    break;
                case AttributeType.AttackInterval:
                    outputValue = towerLevelData.DefenseAttackSpeed;
                    break;
                case AttributeType.DamageAbsorption:
                    outputValue = 1;
                    break;
            }
            
            return outputValue;
        }
    }
}
