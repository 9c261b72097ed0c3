using System;
using UnityEngine;

/// <summary>
/// A wall vent that blows either clean air or smoke: ShowSmoke stops the air particles and starts
/// the smoke, ShowAir does the reverse. The environment controller switches vents on story keys.
/// </summary>
[Serializable]
public class WallVent : MonoBehaviour
{
	public ParticleSystem AirParticles;

	public ParticleSystem SmokeParticles;

	public virtual void ShowSmoke()
	{
		if (AirParticles)
			AirParticles.Stop();
		if (SmokeParticles)
			SmokeParticles.Play();
	}

	public virtual void ShowAir()
	{
		if (SmokeParticles)
			SmokeParticles.Stop();
		if (AirParticles)
			AirParticles.Play();
	}
}
