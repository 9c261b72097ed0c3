/*
 * Fourteen security robot behaviour states; Idling is zero, so an unset serialized field starts in
 * Idling.
 */
using UnityEngine;
using Opsive.ThirdPersonController;

[System.Serializable]
public enum SecurityRobotState {
    Idling,
    AtHome,
    MovingTowardsHome,
    SearchingForNavMesh,
    MovingTowardsPlayer,
    MonitoringPlayer,
    ConversingWithPlayer,
    AttackingPlayer,
    RecoveringFromAttack,
    DisengagingAttack,
    Confused,
    HeardSomething,
    Investigating,
    MovingTowardsPatrolPoint
}
