/*
 * Holds the mission's primary and secondary targets and its zone triggers as arrays set in the
 * inspector; Init clears the done flags of secondary targets and triggers but leaves the flags of
 * primary targets as they are.
 */
using System;
using UnityEngine;

/// <summary>
/// What a mission asks beyond the duel: targets to destroy or save, and zones a target must or must not reach.
/// </summary>
public class WorldMissionController : MonoBehaviour
{
    /// <summary>
    /// Empty arrays by default, so Init's loops run zero times when nothing is assigned.
    /// </summary>
    public MissionTarget[] Targets = new MissionTarget[0];
    public MissionTarget[] SecondaryTargets = new MissionTarget[0];
    public MissionTriggerEvent[] MissionTriggers = new MissionTriggerEvent[0];

    public void Init()
    {
        foreach (MissionTarget target in SecondaryTargets)
            target.Completed = false;
        foreach (MissionTriggerEvent trigger in MissionTriggers)
            trigger.Complete = false;
    }

    [Serializable]
    public class MissionTarget
    {
        public enum ActionType
        {
            Save,
            Destroy
        }

        /// <summary>
        /// One entry can cover several objects, with one action and one set of rewards for all of
        /// them.
        /// </summary>
        public DestroybleObject[] Target;
        public ActionType TargetAction;
        public bool Completed;
        public Price[] Rewards;
    }

    [Serializable]
    public class MissionTriggerEvent
    {
        public enum TriggerType
        {
            DestroyBeforeEnter,
            DestroyBeforeExit,
            SaveUntillEnter,
            SaveUntilExit
        }

        public DestroybleObject Target;
        public Collider Trigger;
        public TriggerType Type;
        public bool Complete;
    }
}
