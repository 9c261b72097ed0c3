/*
 * Turns the axis and Jump inputs into movement and jump input on a PlayerMotor. The movement is
 * rotated into the object's facing each frame while canControl is true.
 */
using System;
using System.Runtime;
using UnityEngine;

[RequireComponent(typeof(PlayerMotor))]
[Serializable]
public class InputController : MonoBehaviour
{
	public bool canControl = true;
	
	private PlayerMotor motor;
	private Transform _transform;
	private bool isWalking = false;
	private float preJumpTimer;
	private float jumpCounter;

	public virtual void Awake()
	{
		_transform = transform;
		motor = (PlayerMotor)_transform.GetComponentInChildren(typeof(PlayerMotor));
	}

	public virtual bool IsWalking()
	{
		return isWalking;
	}

	public virtual void Update()
	{
		if(canControl)
		{
			float v = Input.GetAxis("Vertical");
			var directionVector = new Vector3(Input.GetAxis("Horizontal"), 0f, v);
			
			if(v == 1)
			{
				isWalking = true;
			}
			else
			{
				isWalking = false;
			}
			
			float directionLength;
			// Clamping the length to 1 and squaring it keeps diagonals from moving faster and
			// softens small input. For example, (1, 0, 1) becomes a unit diagonal, and 0.5 on one
			// axis becomes 0.25.
			if (directionVector != Vector3.zero)
			{
				directionLength = directionVector.magnitude;
				directionVector /= directionLength;
				directionLength = Math.Min(1f, directionLength);
				directionLength *= directionLength;
				directionVector *= directionLength;
			}
			motor.inputMoveDirection = (_transform.rotation * directionVector);
			bool jumpVar = Input.GetButton("Jump");
			if(jumpVar)
			{
				// Sent every frame the button is held. No receiver is required.
				SendMessage("PreJump", SendMessageOptions.DontRequireReceiver);
			}
			motor.inputJump = jumpVar;
		}
	}
}
