/// <summary>
/// What an attacker lost, as MSG_REQUEST_ATTACKERBATTLELOSING.Type sends it.
/// </summary>
public enum MSG_ATTACKERBATTLELOSING_TYPE
{
  SOLDIER = (int)CCMafiaMsgConstants.BattleLostAttackUnitType.Soldier,
  HERO = (int)CCMafiaMsgConstants.BattleLostAttackUnitType.Hero
}
