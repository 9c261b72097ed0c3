using UnityEngine;

/// <summary>
/// The state PlayerDirection keeps between frames: the player and its body, the asked-for and the
/// smoothed velocity, the feet, knee and chest probe points with what each probe hit, the jump,
/// step-over and fall flags, and a ring of recent positions.
/// </summary>
public partial class PlayerDirection
{
    private Transform player;
    private PhysicsFPSWalker physicsFPSWalker;
    private CapsuleCollider _collider;
    private Rigidbody _rigidbody;
    private float defaultMass;
    private float height;
    private bool inZeroG;
    private float movementSpeed;

    private Vector3 originalDirectionPosition;
    private Vector3 originalDirection;
    private Vector3 targetVelocity;
    private Vector3 currentVelocity;
    private Vector3 currentVelocityDamp;

    private Vector3 feetPosition;
    private Vector3 kneePosition;
    private Vector3 chestPosition;

    private float jumpForce;
    private float startJumpTime;
    private Vector3 startJumpPosition;
    private float lastFeedBlockedTime;

    private bool isGrounded;
    private bool isFalling;
    private bool isFeetBlocked;
    private bool isKneeBlocked;
    private bool isChestBlocked;
    private bool isXDirectionBlocked;
    private bool collidedIntoWall;
    private float bottomToFootAngle;

    private RaycastHit groundHit;
    private RaycastHit feetHit;
    private RaycastHit kneeHit;
    private RaycastHit chestHit;
    private RaycastHit xHit;

    private bool isSteppingOverObstacle;
    private StepOverState stepOverState;
    private float finishedSteppingOverCounter;

    private Vector3[] positions;
    private int positionIndex;
    private float positionCounter;
}
