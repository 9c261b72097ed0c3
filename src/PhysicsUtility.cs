/*
 * Static, stateless helpers for hover forces, raycast visibility, view-angle tests, jump launch
 * velocities, Bezier curves, ring points and distance sorting. The visibility checks build on
 * IsObjectVisible, which returns the first hit of one raycast; IsVisibleFromPosition and
 * IsPlayerVisible then inspect that hit. Gravity comes from Physics.gravity, so the jump results
 * follow the project setting.
 */
using System;
using System.Collections.Generic;
using UnityEngine.AI;
using UnityEngine;

[System.Serializable]
public class PhysicsUtility : MonoBehaviour
{
    public PhysicsUtility()
	{
	}
	
	/// <summary>
	/// Returns an upward force whose base magnitude is the body's weight, mass times -gravity.y, so
	/// applying it each step roughly cancels gravity. If a downward ray of length height finds
	/// ground, 1 - distance / height * correctionForce is added; otherwise correctionForce is
	/// subtracted. Example: mass 2, gravity -9.81, a hit at 0.5 with height 1 and correctionForce 1
	/// gives 19.62 + 0.5 = 20.12.
	/// </summary>
	public static Vector3 GetHoverDirection( Rigidbody r , Vector3 currentPosition , float height , float correctionForce , LayerMask raycastLayer  )
	{
            RaycastHit raycastHit;
            raycastHit = default(RaycastHit);
            bool flag = Physics.Raycast(
                        currentPosition ,
                        Vector3.down ,
                        out raycastHit ,
                        height ,
                        raycastLayer );
            float num;
            num = default(float);
            if ( flag )
            {
                num = r.mass * Physics.gravity.y * -1f + (1f - raycastHit.distance / height * correctionForce);
            }
            else
            {
                num = r.mass * Physics.gravity.y * -1f - correctionForce;
            }
            return Vector3.up * num;
	}

	/// <summary>
	/// Low quality is used only on a VeryComplex level when the distance is at or beyond the
	/// threshold; every other case gets medium quality.
	/// </summary>
	public static void UpdateNavMeshObstacleAvoidanceType( NavMeshAgent navAgent , float playerDistance , float distanceThreshold  )
	{
		if ( GameDataManager.GetLevelComplexityRating() == LevelComplexityRating.VeryComplex )
		{
			if (!( playerDistance >= distanceThreshold ))
			{
				navAgent. obstacleAvoidanceType = ObstacleAvoidanceType.MedQualityObstacleAvoidance;
			}
			else
			{
                navAgent.obstacleAvoidanceType = ObstacleAvoidanceType.LowQualityObstacleAvoidance;
			}
		}
		else
		{
            navAgent.obstacleAvoidanceType = ObstacleAvoidanceType.MedQualityObstacleAvoidance;
		}
	}

	/// <summary>
	/// Returns false only when the ray hits a transform closer to origin than the threshold; a
	/// miss, or a hit at or beyond it, returns true. The threshold is squared, so a 5-unit cutoff
	/// is passed as 25.
	/// </summary>
	public static bool IsVisibleFromPosition( Vector3 origin , Vector3 pos , LayerMask raycastLayer , float sqrMagDistaneCheck  )
	{
            RaycastHit raycastHit = IsObjectVisible(
                        origin ,
                        pos ,
                        raycastLayer );
            Transform transform = raycastHit.transform;
            int result;
            if ( transform && !((origin - transform.position).sqrMagnitude >= sqrMagDistaneCheck))
            {
                result = 0;
            }
            else
            {
                result = 1;
            }
            return result != 0;
	}

	/// <summary>
	/// Casts a ray of up to 200 units from origin toward pos; it does not stop at pos. A miss
	/// returns a default hit with a null transform, which callers test for.
	/// </summary>
	public static RaycastHit IsObjectVisible( Vector3 origin , Vector3 pos , LayerMask raycastLayer  )
	{
            RaycastHit raycastHit = default(RaycastHit);
            if (Physics.Raycast(origin, pos - origin, out raycastHit, 200f, raycastLayer))
            {
            }
            return raycastHit;
	}

	public static RaycastHit IsObjectVisible( Vector3 origin , Vector3 pos , LayerMask raycastLayer , float distance  )
	{
            RaycastHit raycastHit = default(RaycastHit);
            if (Physics.Raycast(origin, pos - origin, out raycastHit, distance, raycastLayer))
            {
            }
            return raycastHit;
	}

	/// <summary>
	/// Here dir is a direction, not a target point.
	/// </summary>
	public static RaycastHit GetRaycastHit( Vector3 origin , Vector3 dir , LayerMask raycastLayer , float distance  )
	{
            RaycastHit raycastHit = default(RaycastHit);
            if (Physics.Raycast(origin, dir, out raycastHit, distance, raycastLayer))
            {
            }
            return raycastHit;
	}

	/// <summary>
	/// True only if the first collider on the mask is tagged Player; anything nearer on the mask
	/// blocks the view, and a miss gives false.
	/// </summary>
	public static bool IsPlayerVisible( Vector3 origin , Vector3 playerPos , LayerMask raycastLayer  )
	{
            RaycastHit raycastHit = IsObjectVisible(
                        origin ,
                        playerPos ,
                        raycastLayer );
            Transform transform = raycastHit.transform;
            return transform && transform.CompareTag("Player");
	}

	public static bool IsPlayerVisible( Vector3 origin , Vector3 playerPos , LayerMask raycastLayer , float distance  )
	{
            RaycastHit raycastHit = IsObjectVisible(
                        origin ,
                        playerPos ,
                        raycastLayer ,
                        distance );
            Transform transform = raycastHit.transform;
            return transform && transform.CompareTag("Player");
	}

	/// <summary>
	/// fieldOfViewAngle is measured from forward, so it is half the cone: 45 accepts a 90-degree
	/// cone, limit included.
	/// </summary>
	public static bool IsPositionInView( Transform originTransform , Vector3 target , float fieldOfViewAngle  )
	{
            Vector3 lhs = target - originTransform.position;
            float num = Vector3.Angle(lhs, originTransform.forward);
            return !(num > fieldOfViewAngle);
	}

	/// <summary>
	/// Measures against world forward, so no object's rotation matters.
	/// </summary>
	public static bool IsPositionInView( Vector3 origin , Vector3 target , float fieldOfViewAngle  )
	{
            Vector3 lhs = target - origin;
            float num = Vector3.Angle(lhs, Vector3.forward);
            return !(num > fieldOfViewAngle);
	}

	/// <summary>
	/// Works only in x/z: target's x and y stand for world x and z, so height and pitch are
	/// ignored.
	/// </summary>
	public static bool IsFacingTarget( Transform originTransform , Vector2 target , float fieldOfViewAngle  )
	{
            Vector2 lhs = target - new Vector2(
                        originTransform.position.x ,
                        originTransform.position.z );
            float num = Vector2.Angle(lhs, new Vector2(
                        originTransform.forward.x ,
                        originTransform.forward.z ));
            return !(num > fieldOfViewAngle);
	}

	/// <summary>
	/// Returns the sign of (fwd × targetDir) · up as 1, -1 or 0. In Unity, fwd (0,0,1) and
	/// targetDir (1,0,0) give +1, so right is positive.
	/// </summary>
	public static float AngleDir( Vector3 fwd , Vector3 targetDir , Vector3 up  )
	{
		Vector3 lhs = Vector3.Cross( fwd , targetDir );
            float num = Vector3.Dot(lhs, up);
		return (float)(( num <= 0 ) ? ((int)((( num >= 0 ) ? 0 : -1 ))) : 1);
	}

	/// <summary>
	/// Launch velocity that reaches target after timeToTarget seconds: horizontal speed is flat
	/// distance / t, and vertical is dy / t + g t / 2. Example: 10 units away on level ground, t 1,
	/// g 9.81 gives 10 across and 4.905 up.
	/// </summary>
	public static Vector3 calculateSpringJumpVector( Vector3 origin , Vector3 target , float timeToTarget  )
	{
		Vector3 vector = target - origin;
		Vector3 vector2 = vector;
		vector2.y = (float)0;
            float y = vector.y;
            float magnitude = vector2.magnitude;
            float num = timeToTarget;
            float num2 = y / num + 0.5f * Physics.gravity.magnitude * num;
            float num3 = magnitude / num;
            Vector3 vector3 = vector2.normalized;
		vector3 *= num3;
		vector3.y = num2;
		return vector3;
	}

	/// <summary>
	/// Cubic Bezier; t 0 gives p0, t 1 gives p3, and t 0.5 weights the points 0.125, 0.375, 0.375,
	/// 0.125.
	/// </summary>
	public static Vector3 cubeBezier3( Vector3 p0 , Vector3 p1 , Vector3 p2 , Vector3 p3 , float t  )
	{
            float num = 1f - t;
            float d = num * num * num;
            float d2 = num * num * t * 3f;
            float d3 = num * t * t * 3f;
            float d4 = t * t * t;
            return d * p0 + d2 * p1 + d3 * p2 + d4 * p3;
	}

	/// <summary>
	/// angle is in degrees, converted to radians. The direction is tilted up by that angle, and the
	/// speed uses sqrt(d g / sin 2θ), with d corrected by dy / tan θ. Example: 45 degrees, 10 units
	/// level, g 9.81 gives about 9.9.
	/// </summary>
	public static Vector3 calculateParabolicJumpVector( Vector3 origin , Vector3 target , float angle  )
	{
		Vector3 vector = target - origin;
            float y = vector.y;
            vector.y = (float)0;
            float magnitude = vector.magnitude;
		float num2 = (angle * 0.0174532924f);
		vector.y = (magnitude * (Mathf.Tan( (float)(num2) )));
            magnitude += y / Mathf.Tan(num2);
		float num3;
            num3 = Mathf.Sqrt(magnitude * Physics.gravity.magnitude / Mathf.Sin(2f * num2));
            return num3 * vector.normalized;
	}

	/// <summary>
	/// Rotation about z by forward's x/y angle in degrees: (0, 1) gives 90.
	/// </summary>
	public static Quaternion LookAt2D( Vector3 forward  )
	{
		return (Quaternion)Quaternion.Euler( (float)0 , (float)0 , (float)((Mathf.Atan2( (float)forward.y , (float)forward.x ) * 57.29578f)) );
	}

	/// <summary>
	/// Quadratic Bezier with end before control in the argument order; t 0.5 gives 0.25 start + 0.5
	/// control + 0.25 end.
	/// </summary>
	public static Vector3 CalculateBezierPoint( float t , Vector3 startPosition , Vector3 endPosition , Vector3 controlPoint  )
	{
            float num = 1f - t;
            float num2 = num * num;
            Vector3 result = num2 * startPosition;
            result += 2f * num * t * controlPoint;
            result += t * t * endPosition;
            return result;
	}

	/// <summary>
	/// Six points 60 degrees apart, since 6 / 2 is 3 and the step is π / 3. Each is built in
	/// target's local space with target's world y as local y, then moved to world space by
	/// TransformPoint.
	/// </summary>
	public static Vector3[] EncircleTarget( Transform target , int rad  )
	{
		Vector3[] array = new Vector3[6];
		for ( int index = 0 ; index < ((Array)array).Length ; index++ )
		{
                float num = (float)(index * 3.14159274f / (((Array)array).Length / 2 )) ;
                float x = (float)(rad * Mathf.Cos( (float)(num) ));
                Vector3 vector;
                Vector3 position = target.position;
                vector = new Vector3( (float)x , (float)position.y , (float)(rad * (Mathf.Sin( (float)(num) ))) );
			ref Vector3 local = ref array[index];
			local = target.TransformPoint( (Vector3)vector );
		}
		return (Vector3[])array;
	}

	/// <summary>
	/// Same six angles, but x and z circle the world origin; only target.y is taken from target.
	/// </summary>
	public static Vector3[] EncircleVector3( Vector3 target , int rad  )
	{
		Vector3[] array = new Vector3[6];
		for ( int index = 0 ; index < ((System.Array)array).Length ; index++ )
		{
                float num = (float)(index * 3.14159274f / (((Array)array).Length / 2 )) ;
                Vector3 vector = new Vector3(
                            (float)(rad * Mathf.Cos( (float)(num) )) ,
                            (float)target.y ,
                            (float)(rad * Mathf.Sin( (float)(num) ))
                );
			array[index] = vector;
		}
		return (Vector3[])array;
	}

	/// <summary>
	/// Sorts in place, nearest first, and returns the same list. After a swap index becomes -1, so
	/// the scan restarts at 0; ties stay put. Example: squared distances 4, 1, 9 become 1, 4, 9
	/// after one swap.
	/// </summary>
	public static List<Vector3> SortVector3ByDistance( Transform origin , List<Vector3> targets  )
	{
		for (int index = 0; index < targets.Count - 1; index++)
		{
                float sqrMagnitude = (targets[index + 0] - origin.position).sqrMagnitude;
                float sqrMagnitude2 = (targets[index + 1] - origin.position).sqrMagnitude;
                Vector3 vector;
                if (!(sqrMagnitude2 >= sqrMagnitude))
                {
                    vector = targets[index];
                    targets[index] = targets[index + 1];
                    targets[index + 1] = vector;
                    index = -1;
                }
		}
		return targets;
	}

	public static List<Transform> SortTransformsByDistance( Transform origin , List<Transform> targets  )
	{
		for (int index = 0; index < targets.Count - 1; index++)
		{
            float sqrMagnitude = (targets[index + 0].position - origin.position).sqrMagnitude;
            float sqrMagnitude2 = (targets[index + 1].position - origin.position).sqrMagnitude;
            Transform transform;
            if (!(sqrMagnitude2 >= sqrMagnitude))
            {
                transform = targets[index];
                targets[index] = targets[index + 1];
                targets[index + 1] = transform;
                index = -1;
            }
		}
		return targets;
	}

	/// <summary>
	/// Moves x and z toward targetPos by speed * deltaTime; progress on the chosen axis sets y as a
	/// lerp plus a parabola that is 0 at both ends. Example: start 0, target 10, now 5 gives 5 * -5
	/// / -25 = 1, the full arcHeight.
	/// </summary>
	public static Vector3 calculateNextParabolicPosition( Vector3 startPos , Vector3 currentPos , Vector3 targetPos , float arcHeight , float speed , bool useX  )
	{
		float num;
		num = default(float);
            float num2;
            num2 = default(float);
            float x = startPos.x;
            float x2 = targetPos.x;
            float z = startPos.z;
            float z2 = targetPos.z;
            float num3 = x2 - x;
            float num4 = z2 - z;
            float num5 = Mathf.MoveTowards(currentPos.x, x2, speed * Time.deltaTime);
            float num6 = Mathf.MoveTowards(currentPos.z, z2, speed * Time.deltaTime);
		if ( useX )
		{
                num2 = Mathf.Lerp(startPos.y , targetPos.y , (num5 - x) / num3);
                num = arcHeight * (num5 - x) * (num5 - x2) / (-0.25f * num3 * num3);
            }
		else
		{
                num2 = Mathf.Lerp(startPos.y , targetPos.y , (num6 - z) / num4);
                num = arcHeight * (num6 - z) * (num6 - z2) / (-0.25f * num4 * num4);
            }
		float a;
		a = default(float);
    		a = (num2 + num);
		// Equal start and target on the chosen axis give 0 / 0; the NaN is logged and the current
		// y kept.
		if ( float.IsNaN( (float)(a) ) )
		{
			Debug.Log( "NaN from - ARC " + num + " BASE " + num2 + " DIST " + num3 );
			Debug.Log( startPos + " " + targetPos + " " + num5 + " " + num6 );
			a = (float)currentPos.y;
		}
		return new Vector3( (float)num5 , (float)a , (float)num6 );
	}
}
