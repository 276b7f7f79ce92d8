/*
 * Records state snapshots and free-form messages for one mobile unit into an in-memory text buffer
 * and writes that buffer to a text file on request. Battle settings switch logging on at
 * construction. While it is on, the logger hooks the unit's state machine so a snapshot is
 * appended when a state is about to be entered and after one is left. Times in the buffer are
 * measured from the state machine's start timestamp. With logging off, no call writes to the
 * buffer or to disk.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using JALVEDOR.CCMafia.Battle;
using JALVEDOR.CCMafia.Skill;
using JALVEDOR.CCMafia.StateMachine;
using JALVEDOR.StateMachine;
using UnityEngine;
using JALVEDOR.CCMafia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.CCMafia.Buildings;

namespace JALVEDOR.CCMafia.Battle
{
	//All the data collected at each state is a snapshot of its current
	//data and position in time. All the data is recorded in
	//a StringBuilder that can be saved to disk at the end of a battle
	//Keep in mind that this StringBuilder might contain a LOT of data
    public class BattleMobileUnitDebugLogger
    {
        /// <summary>
        /// Labels each saved block with when it was taken; the code here uses BeforeEntering,
        /// AfterExiting and External.
        /// </summary>
        private enum DebugDataSaveMoment
        {
            BeforeEntering,
            AfterEntering,
            BeforeExiting,
            AfterExiting,
            External
        }

        private bool isLogging;
        private AbstractBattleMobileUnit mobileUnit;
        private StringBuilder debugStringBuilder;

        public BattleMobileUnitDebugLogger(AbstractBattleMobileUnit pMobileUnit)
        {
            this.mobileUnit = pMobileUnit;

            var battleSettingsDataContainer =
                DataCenter.Instance.GetData<BattleSettingsData>(BattleSettingsData.BATTLE_SETTINGS);
            // Assigning through the property rather than the field means a true setting subscribes
            // to the state machine events right away, since the field starts false.
            this.IsLogging = battleSettingsDataContainer.Data.ShouldLogMobileUnit;
            debugStringBuilder = new StringBuilder();
        }

        public bool IsLogging
        {
            get { return isLogging; }
            set
            {
                // Acting only on a real change keeps the handlers from being added or removed
                // twice.
                if (value != isLogging)
                {
                    isLogging = value;
                    UpdateStateChangeCallbacks();
                }
            }
        }
        
        //****************************
		//Member Methods
	    private void UpdateStateChangeCallbacks()
	    {
            if (isLogging)
            {
                // Both handlers stay attached until IsLogging is set back to false.
                mobileUnit.StateMachine.EnteringState += BeforeEnteringStateEventHandler;
                mobileUnit.StateMachine.StateLeft += AfterExitingStateEventHandler;
            }
            else
            {
                mobileUnit.StateMachine.EnteringState -= BeforeEnteringStateEventHandler;
                mobileUnit.StateMachine.StateLeft -= AfterExitingStateEventHandler;
            }
	    }

        private void BeforeEnteringStateEventHandler(IState pState)
        {
            // The snapshot reflects whatever state is current when the event fires; pState itself
            // is not read.
            StateDebugData debugData = GetDebugStateDataSnapshot();
            SaveStateDebugData(debugData, DebugDataSaveMoment.BeforeEntering);
        }

        private void AfterExitingStateEventHandler(IState pState)
        {
            StateDebugData debugData = GetDebugStateDataSnapshot();
            SaveStateDebugData(debugData, DebugDataSaveMoment.AfterExiting);
        }

        public void SaveDebugDataToFile(String pFolder)
        {
            if (this.IsLogging)
            {
                // Example: a DebugName of "Attacking Hero Ace" with DebugId 7 gives
                // attacking_hero_ace_7.txt inside pFolder. File.CreateText replaces any file
                // already at that path.
                String unitName = (mobileUnit.DebugName.ToLower().Replace(' ', '_') + "_" + mobileUnit.DebugId + ".txt");
                string filePath = Path.Combine(pFolder, unitName);
                StreamWriter fileWriter = File.CreateText(filePath);
                fileWriter.Write(debugStringBuilder.ToString());
                fileWriter.Close();
            }
        }

        public void FillDebugData(StateDebugData pDebugData)
		{
		    if (this.IsLogging)
		    {
                // The unit's own fields are added after the state's fields, each captured as text
                // at the moment of the call.
                pDebugData.AddData("Debug Id", mobileUnit.DebugId.ToString());
                pDebugData.AddData("Health", mobileUnit.CurrentHealth.ToString());
                pDebugData.AddData("Attack Target", mobileUnit.AttackTargetType.ToString());
                pDebugData.AddData("Attack Interval", mobileUnit.AttackInterval.ToString());
                pDebugData.AddData("Range", mobileUnit.Range.ToString());
                pDebugData.AddData("Position", mobileUnit.PathFollower.CurrentTile.ToString());
		    }
		}
		
		/// <summary>
		/// Calls to this method are compiled in only where LOG_MOBILE_UNIT or UNITY_EDITOR is
		/// defined. Elsewhere they vanish, together with the evaluation of their argument.
		/// </summary>
		[Conditional("LOG_MOBILE_UNIT")]
        [Conditional("UNITY_EDITOR")]
        public void LogDebugInfo(String pLogMsg)
        {
            if (this.IsLogging)
            {
                // Real time since startup minus the machine's start timestamp gives seconds since
                // the machine started, so each line reads like "12.5 - message".
                float timeSinceBattleStart = Time.realtimeSinceStartup - mobileUnit.StateMachine.StartTimestamp;

                debugStringBuilder.Append(timeSinceBattleStart);
                debugStringBuilder.Append(" - ");
                debugStringBuilder.Append(pLogMsg);
                debugStringBuilder.Append("\n");
            }
        }

        public void LogAttack(IAttackableEntity pEntity, Damage pDamage)
        {
            if (this.IsLogging)
            {
                if (pEntity is AbstractBattleMobileUnit)
                {
                    AbstractBattleMobileUnit otherUnit = (pEntity as AbstractBattleMobileUnit);
                }
                else if (pEntity is BattleBuildingEntity)
                {
                    BattleBuildingEntity bulidingEntity = (pEntity as BattleBuildingEntity);
                }
            }
        }

        public void LogBuffedAttributes()
        {
            if (this.IsLogging)
            {
                // Only a GenericAttributeModifier can describe its buffs, so any other modifier
                // type writes nothing.
                GenericAttributeModifier modifier = (mobileUnit.AttributeModifier as GenericAttributeModifier);
                if (modifier != null)
                {
                    debugStringBuilder.Append("Attributes were buffed: \n");
                    debugStringBuilder.Append(modifier.GetDebugString());
                    debugStringBuilder.Append("\n");
                }
            }
        }

        public StateDebugData GetDebugStateDataSnapshot()
        {
            StateDebugData debugData;
            // With no current state, the snapshot is named None and carries no unit data.
            if (mobileUnit.StateMachine.CurrentState != null)
            {
                debugData = new StateDebugData(mobileUnit.StateMachine.CurrentState.GetType().Name);
                // The current state is cast to IDebugState and fills its own fields first; the
                // unit's fields are added after.
                var debugState = (mobileUnit.StateMachine.CurrentState as IDebugState);
                debugState.FillDebugStateData(debugData);
                FillDebugData(debugData);
            }
            else
            {
                debugData = new StateDebugData("None");
            }
            return debugData;
        }

        public void SaveStateDebugData()
        {
            if (IsLogging)
            {
                StateDebugData debugData = GetDebugStateDataSnapshot();
                // This is for callers outside the state events. It is tagged External so its block
                // can be told apart from the automatic ones.
                SaveStateDebugData(debugData, DebugDataSaveMoment.External);
            }
        }

        private void SaveStateDebugData(StateDebugData pDebugData, DebugDataSaveMoment pMoment)
        {
            if (this.IsLogging)
            {
                debugStringBuilder.Append("\n#################################\n");
                debugStringBuilder.Append(pDebugData.ToString());
                debugStringBuilder.Append("\nMoment: ");
                debugStringBuilder.Append(pMoment.ToString());
                debugStringBuilder.Append("\n");
                // Log the time when the data was really saved in the id.
                debugStringBuilder.Append("Timestamp: ");
                // Uses the snapshot's own timestamp rather than the time of appending, measured
                // from the state machine start.
                debugStringBuilder.Append((pDebugData.Timestamp - mobileUnit.StateMachine.StartTimestamp));
                debugStringBuilder.Append("\n\n");
            }
        }
    }
}
