/*
 * Callback contract for objects that react to a Unity Collision passed in.
 */
using UnityEngine;

public interface CollisionListener
{
	void handleCollision(Collision col);
}
