/*
 * Spins the assigned Hologram every frame at Speed degrees per second around one of its local
 * axes, which is chosen by the Rotation vector.
 */
using UnityEngine;

[System.Serializable]
public class HologramEmitter : MonoBehaviour
{
	public Transform Hologram;
	public float Speed;
	public Vector3 Rotation;

	public HologramEmitter()
	{
		this.Speed = 50;
		this.Rotation = new Vector3(0, 1, 0);
	}

	public virtual void Update()
	{
		if ((bool)this.Hologram)
		{
			Vector3 rotation = this.Rotation;
			// Rotation only selects an axis by exact match, so any value other than (0,1,0) or
			// (1,0,0), including (0,0,0), spins around Z.
			if (rotation == new Vector3(0, 1, 0))
			{
				this.Hologram.Rotate(0, Time.deltaTime * this.Speed, 0);
			}
			else
			{
				if (rotation == new Vector3(1, 0, 0))
				{
					this.Hologram.Rotate(Time.deltaTime * this.Speed, 0, 0);
				}
				else
				{
					this.Hologram.Rotate(0, 0, Time.deltaTime * this.Speed);
				}
			}
		}
	}

	public virtual void Main()
	{
	}
}
