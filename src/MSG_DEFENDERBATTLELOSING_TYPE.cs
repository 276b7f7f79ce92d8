/// <summary>
/// What a defender lost, as MSG_REQUEST_DEFENDERBATTLELOSING.Type sends it.
/// </summary>
public enum MSG_DEFENDERBATTLELOSING_TYPE
{
  SOLDIER = (int)CCMafiaMsgConstants.BattleLostDefendUnitType.Soldier,
  HERO = (int)CCMafiaMsgConstants.BattleLostDefendUnitType.Hero,
  BUILDING = (int)CCMafiaMsgConstants.BattleLostDefendUnitType.Building
}
