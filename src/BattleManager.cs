/*
 * Reports attacking soldiers to the server for a battle-time check. A BattleController is built on
 * construction. Each time its mobile unit manager reports a hit, the attacker is recorded once in
 * a reusable MSG_REQUEST_CHECKBATTLETIME message. CheckBattleTimeSendMessage sends that message
 * when any soldier or hero count is non-zero. It then zeroes the counts and forgets which units
 * were recorded, so the next batch starts empty.
 */
using System.Collections.Generic;
using JALVEDOR.CCMafia.Buildings;
using JALVEDOR.CCMafia.Network;
using JALVEDOR.DC;
using JALVEDOR.GameContext;
using JALVEDOR.NC;
using JALVEDOR.Util;
using UnityEngine;

using JALVEDOR.CCMafia.Battle;

public class BattleManager
{
    protected BattleController battleController;

    /// <summary>
    /// One message instance is reused across sends, and its length fields mark how many array slots
    /// are filled.
    /// </summary>
    private MSG_REQUEST_CHECKBATTLETIME checkBattleTimeMessage;
    /// <summary>
    /// Unique ids of units already handled since the last send, so repeated hits by one attacker
    /// add at most one entry.
    /// </summary>
    private HashSet<int> UnitSent = new HashSet<int>();

    public BattleManager(GameObject pParent)
    {
        IsDisposed = false;

        Init(pParent);
    }

    public bool IsDisposed { get; protected set; }

    protected virtual void Init(GameObject pParent)
    {
        // The null argument makes BattleController build its default grid.
        battleController = new BattleController(pParent, null);

        battleController.MobileUnitManager.EntityWasHit += EntityWasHitEventHandler;

        checkBattleTimeMessage = MsgFactory.Create<MSG_REQUEST_CHECKBATTLETIME>();
    }

    void CheckBattleTimeUpdate(AbstractBattleMobileUnit attackerUnit)
    {
        if (attackerUnit == null)
            return;

        if (UnitSent.Contains(attackerUnit.UniqueUnitId))
            return;

        // The id is recorded before the type and capacity checks. A hero, or a soldier that
        // arrives when the array is full, is therefore also skipped until the next send.
        UnitSent.Add(attackerUnit.UniqueUnitId);

        if(attackerUnit is BattleSoldierMobileUnit)
        {
            if (checkBattleTimeMessage.SoldierLen < checkBattleTimeMessage.SoldierData.Length)
            {
                var soldierUnit = attackerUnit as BattleSoldierMobileUnit;
                checkBattleTimeMessage.SoldierData[checkBattleTimeMessage.SoldierLen].SoldierId = (byte)soldierUnit.SoldierData.Id;
                // Level is sent zero-based, so a level 3 soldier goes out as 2. The casts narrow
                // each value to the byte or ushort width of its message field.
                checkBattleTimeMessage.SoldierData[checkBattleTimeMessage.SoldierLen].Level = (byte)(soldierUnit.Level-1);
                checkBattleTimeMessage.SoldierData[checkBattleTimeMessage.SoldierLen].Attack = (ushort)soldierUnit.SoldierLevelData.Attack;
                checkBattleTimeMessage.SoldierData[checkBattleTimeMessage.SoldierLen].HP = (ushort)soldierUnit.SoldierLevelData.HP;
                checkBattleTimeMessage.SoldierData[checkBattleTimeMessage.SoldierLen].Range = (byte)soldierUnit.SoldierData.Range;
                checkBattleTimeMessage.SoldierData[checkBattleTimeMessage.SoldierLen].Attack_Speed = (byte)soldierUnit.SoldierData.Attack_Speed;

                checkBattleTimeMessage.SoldierLen++;
            }
        }
    }

    void CheckBattleTimeSendMessage()
    {
        if(checkBattleTimeMessage.SoldierLen+checkBattleTimeMessage.HeroLen+checkBattleTimeMessage.HeroLen2>0)
        {
            CCMafiaServerConnection.Instance.SendMessage(checkBattleTimeMessage);

            checkBattleTimeMessage.SoldierLen = 0;
            checkBattleTimeMessage.HeroLen = 0;
            checkBattleTimeMessage.HeroLen2 = 0;

            UnitSent.Clear();
        }
    }

    public virtual void Dispose()
    {
        IsDisposed = true;

        if (battleController != null)
        {
            battleController.Dispose();
        }
    }

    protected virtual void EntityWasHitEventHandler(IAttackerEntity attackerUnit)
    {
        var attacker = attackerUnit as AbstractBattleMobileUnit;
        if (attacker != null)
        {
            CheckBattleTimeUpdate(attacker);
        }
    }

    public void SetUIReferenceToBattleCamera(Camera battleCamera)
    {
        battleController.SetUIReferenceToBattleCamera(battleCamera);
    }
}
