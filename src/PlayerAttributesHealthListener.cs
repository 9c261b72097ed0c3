/*
 * A listener whose health, body-part, oxygen and stamina handlers do nothing; only the HUD damage
 * handler acts, passing the event to the assigned feedback object.
 */
using UnityEngine;
using System;
using System.Runtime.CompilerServices;
using UnityScript.Lang;

[Serializable]
public class PlayerAttributesHealthListener : PlayerAttributeListener
{
	public PlayerAttributesFeedback playerAttributesFeedback;

	public virtual  void HandleHealthBodyPartEvent( HealthBodyPart hbp ,  float limbValue )
	{
	}

	public virtual  void HandleHealthEvent( float healthValue )
	{
	}

	public virtual  void HandleOxygenEvent( float oxygenValue )
	{
	}

	public virtual  void HandleStaminaEvent( float staminValue )
	{
	}

	public virtual  void HandleHealthHUDDamageEvent()
	{
		// The check skips starting another wait while the feedback object is still handling an
		// earlier damage event; the field must be assigned first.
		if ( ! playerAttributesFeedback.IsHandlingHealthHUDDamageEvent() ) playerAttributesFeedback.WaitHandleHealthHUDDamageEvent();
	}

	public PlayerAttributesHealthListener() {}
}
