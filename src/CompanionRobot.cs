/*
 * Drives a wheeled robot through a four-state loop: it waits at a home point, rolls toward the
 * player once it can see them, greets them and stays near them, then returns home. Update reads
 * the player's squared distance and changes state on timers. FixedUpdate applies the forward
 * force, wheel speed and rolling sound for the current state, and always adds a torque that keeps
 * the body upright. After each scene load the robot is placed at a random spawn point of a random
 * configured area, and that point becomes its home.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
/// <summary>
/// Defines a configurable traversable area
/// </summary>
[Serializable]
public class ConfigurableTraversableArea{
/// <summary>
/// Must match an entry of TraversableAreaNames, because OnSceneLoaded looks areas up by this name.
/// </summary>
public string areaName = "main_quarters";
public Transform[] spawnPoints;
public CullingArea[] traversableCullingAreas;
}
[Serializable]
public class CompanionRobot : MonoBehaviour {
public ConfigurableTraversableArea[] ConfigurableTraversableAreas;
/// <summary>
/// OnSceneLoaded picks one of these at random; each one needs a matching
/// ConfigurableTraversableAreas entry, otherwise cfArea is null there.
/// </summary>
public string[] TraversableAreaNames = {"main_quarters", "work_quarters"};
public float WheelRotationSpeed = 5.0f;
public float MovementSpeed = 2.0f;
public float MovementSpeedModifier = 1.5f;
public float ForceSpeed = 50.0f;
public AudioClip RollingWheelSound;
private Vector3 homePosition;
private Transform player;
private Transform customTarget;
private CompanionRobotState state = CompanionRobotState.AtHome;
private CompanionRobotState nextState = CompanionRobotState.MovingTowardsPlayer;
private string currentTraversableAreaName;
private AudioSource botAudio;
private Transform _transform;
private Rigidbody _rigidbody;
private float currentMovementSpeed;
/// <summary>
/// Sets both how far ahead the upright correction rotates the predicted up axis and how strong the
/// correction is; strength grows with the square, so 4 gives 16 times the tilt torque.
/// </summary>
public float PredictedUpSpeed = 4.0f;
private float currentWheelRotationSpeed;
private Quaternion rotation;
private Vector3 lookPos;
/// <summary>
/// Time since the wheels last showed a turn; HandleRotation shows one every 0.15 s.
/// </summary>
private float rotationCounter;
private Vector3 lastRotation;
private bool greetedPlayer;
/// <summary>
/// A timer shared by the state checks in Update; each state resets it when its check runs.
/// </summary>
private float counter;
/// <summary>
/// Squared distance to the player, so 25 means 5 units and 15 means about 3.9 units.
/// </summary>
private float playerDistance;
private InteractiveRobot interactiveRobot;
private LayerMask playerVisibilityLayer;
private PlayerInteractiveRobot playerInteractiveRobot;
private Transform leftWheel;
private Transform rightWheel;
private GameDataManager gameDataManager;
public virtual void  Awake (){
_transform = this.transform;
_rigidbody = this._transform.GetComponent<Rigidbody>();
// The home position is taken here. OnSceneLoaded moves the robot to a spawn point later and makes
// that spawn point the new home position.
homePosition = this._transform.position;
player = GameObject.FindWithTag("Player").GetComponent<Transform>();
var pm = player.GetComponent<PlayerManager>();
playerInteractiveRobot = pm.GetPlayerInteractiveRobot();
lastRotation = this._transform.eulerAngles;
gameDataManager = GameDataManager.GetInstance();
interactiveRobot = this._transform.GetComponent<InteractiveRobot>();
leftWheel = this._transform.Find("LeftWheel").transform;
rightWheel = this._transform.Find("RightWheel").transform;
var am = AudioManager.GetInstance();
botAudio = am.AddAudioSource(this._transform.gameObject, LowPassFilterLayer.Default, "_botwheel");
botAudio.priority = 10;
botAudio.clip = RollingWheelSound;
botAudio.loop = true;
currentTraversableAreaName = TraversableAreaNames[0];
// A bitmask of the Default, Concrete and PlayerLayer layers, passed to the visibility test.
playerVisibilityLayer = (1 <<LayerMask.NameToLayer("Default")|
1 << LayerMask.NameToLayer("Concrete")|
1 << LayerMask.NameToLayer("PlayerLayer"));
// Removed again in OnDestroy, and also dropped after the Death or ExitGame scene loads.
SceneManager.sceneLoaded += OnSceneLoaded;
}
public void OnDestroy(){
    SceneManager.sceneLoaded -= OnSceneLoaded;
}
public virtual ConfigurableTraversableArea GetConfigurableTraversableArea(string name){
for(int i = 0; i < ConfigurableTraversableAreas.Length; i++)
{
   if(ConfigurableTraversableAreas[i].areaName == name)
      return ConfigurableTraversableAreas[i];
}
return null;
}
public void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode){
        if (loadedScene.name == "Death" || loadedScene.name == "ExitGame")
            SceneManager.sceneLoaded -= OnSceneLoaded;
        if (loadedScene.name != "Death" && loadedScene.name != "ExitGame" && loadedScene.name != "Introduction")
        {
            // The int overload of Random.Range excludes its upper bound, so every index from 0 to
            // Length-1 can come up.
            currentTraversableAreaName = TraversableAreaNames[UnityEngine.Random.Range(0, TraversableAreaNames.Length)];
            ConfigurableTraversableArea cfArea = GetConfigurableTraversableArea(currentTraversableAreaName);
            // An area name with no matching entry, or an empty spawnPoints array, fails here.
            this._transform.position = cfArea.spawnPoints[UnityEngine.Random.Range(0, cfArea.spawnPoints.Length)].position;
            homePosition = this._transform.position;
        }
}
public virtual bool IsPositionInArea(Vector3 pos){
// Checks every configured area, not only the one the robot was placed in.
for(int i = 0; i < ConfigurableTraversableAreas.Length; i++)
  for(int j = 0; j < ConfigurableTraversableAreas[i].traversableCullingAreas.Length; j++)
    if(ConfigurableTraversableAreas[i].traversableCullingAreas[j].IsInBounds(pos))
      return true;
return false;
}
public virtual void  FixedUpdate (){
if(this.enabled) {
switch(state) {
case CompanionRobotState.AtHome:
currentMovementSpeed = 0;
currentWheelRotationSpeed = 0;
if(botAudio.isPlaying)
botAudio.Stop();
break;
case CompanionRobotState.MovingTowardsPlayer:
// Motion comes from this force along the facing; currentMovementSpeed only feeds wheel spin.
// Example: a modifier of 1.5 with a 0.02 s step adds 0.03 per step and reaches the cap of 2 after
// about 67 steps, where the wheel fraction is 1.
_rigidbody.AddForce(this._transform.forward * ForceSpeed);
currentMovementSpeed = Mathf.Clamp(currentMovementSpeed + Time.deltaTime * MovementSpeedModifier, 0, MovementSpeed);
currentWheelRotationSpeed = currentMovementSpeed / MovementSpeed;
if(!botAudio.isPlaying)
botAudio.Play();
break;
case CompanionRobotState.ConversingWithPlayer:
currentMovementSpeed = 0;
currentWheelRotationSpeed = 0;
// While talking, the robot is stopped but still nudged forward at a quarter of the force when the
// player is farther than about 3.9 units.
if(playerDistance > 15.0f)
_rigidbody.AddForce(this._transform.forward * ForceSpeed * 0.25f);
if(botAudio.isPlaying)
botAudio.Stop();
break;
case CompanionRobotState.MovingTowardsHome:
_rigidbody.AddForce(this._transform.forward * ForceSpeed * 0.6f);
currentMovementSpeed = Mathf.Clamp(currentMovementSpeed + Time.deltaTime * MovementSpeedModifier, 0, MovementSpeed);
currentWheelRotationSpeed = currentMovementSpeed / MovementSpeed;
if(!botAudio.isPlaying)
botAudio.Play();
break;
}
// Predicts where the up axis will point after the current spin, then pushes it toward world up;
// the cross product is zero when that predicted axis is already vertical, so no torque is added
// then.
var up = Quaternion.AngleAxis(_rigidbody.angularVelocity.magnitude * PredictedUpSpeed, _rigidbody.angularVelocity) * this._transform.up;
var torque = Vector3.Cross(up, Vector3.up);
_rigidbody.AddTorque(torque * PredictedUpSpeed * PredictedUpSpeed);
} }
public virtual void  OnEnable (){
// Random.value > 0.35 holds about 65 percent of the time, so a re-enabled robot often, but not
// always, greets again.
if(UnityEngine.Random.value > 0.35f)
    greetedPlayer = false;
}
/// <summary>
/// Waits until the player's robot channel is free, then starts the greeting without waiting for it
/// to finish.
/// </summary>
public virtual IEnumerator HandlePlayAudioClip(RobotSpeechData statement , InteractiveRobot interactiveRobot){
        yield return StartCoroutine(playerInteractiveRobot.WaitUntilNotBusy());
        StartCoroutine(playerInteractiveRobot.PlayAudioClip(statement, interactiveRobot));
}
public virtual void  Update (){
if(this.enabled) {
playerDistance = (this._transform.position - player.position).sqrMagnitude;
switch(state) {
case CompanionRobotState.AtHome:
        interactiveRobot.StopFollowingTarget();
        // Checks at most every 0.5 s, and heads out only if the player has not been greeted and is
        // visible through the layer mask.
        if(counter > 0.5f) {
            counter = 0;
            if(!greetedPlayer && PhysicsUtility.IsPlayerVisible(this._transform.position, player.position, playerVisibilityLayer)){
                state = CompanionRobotState.MovingTowardsPlayer;
                counter = 0;
            }
        }
        counter += Time.deltaTime;
break;
case CompanionRobotState.MovingTowardsPlayer:
        interactiveRobot.FollowTarget(player);
        HandleRotation(player.position, Time.deltaTime);
        if(counter > 0.25f) {
            counter = 0;
            // Greets when within 5 units (squared 25), not at the same spot, not yet greeted and
            // while the robot is silent; greetedPlayer then blocks repeats until OnEnable may
            // clear it.
            if(playerDistance < 25.0f && playerDistance > 0 && !greetedPlayer && !interactiveRobot.IsPlaying()){
                StartCoroutine(HandlePlayAudioClip(interactiveRobot.GetGreeting() , interactiveRobot));
                state = CompanionRobotState.ConversingWithPlayer;
                counter = 0;
                greetedPlayer = true;
            }
        }
        counter += Time.deltaTime;
break;
case CompanionRobotState.ConversingWithPlayer:
            interactiveRobot.FollowTarget(player);
            if(playerDistance > 15.0f && playerDistance > 0)
                HandleRotation(player.position, Time.deltaTime);
            // Checks again every 7 s, and leaves only when both this robot and the player's robot
            // are idle.
            if(counter > 7.0f) {
                counter = 0;
                if(!interactiveRobot.IsPlaying() && playerInteractiveRobot.GetInteractiveRobotState() == InteractiveRobotState.Idle){
                    state = CompanionRobotState.MovingTowardsHome;
                    counter = 0;
                }
            }
            counter += Time.deltaTime;
break;
case CompanionRobotState.MovingTowardsHome:
            interactiveRobot.StopFollowingTarget();
            HandleRotation(homePosition, Time.deltaTime);
            // IsCloseEnough ignores height, so reaching home depends on x and z alone.
            if(IsCloseEnough(this._transform.position, homePosition))
                state = CompanionRobotState.AtHome;
break;
}
} }
public virtual void  HandleRotation (Vector3 target, float deltaTime){
    // Height is zeroed so the robot only turns about the vertical axis; Slerp at deltaTime*2.8
    // closes part of the gap each frame.
    lookPos = target - this._transform.position; // the position where u want 2 look at.
       lookPos.y = 0;
       rotation = Quaternion.LookRotation(lookPos); // creates a rotation variable with the direction you want to look towards
       this._transform.rotation = Quaternion.Slerp(_transform.rotation, rotation, deltaTime * 2.8f); // rotate the objects rotation to match that rotation variable.
       Vector3 wheelRotation = Vector3.right * deltaTime * WheelRotationSpeed * currentWheelRotationSpeed;
       
       // Both wheels roll forward between checks; every 0.15 s one wheel spins backward for one
       // frame, chosen by whether the yaw grew since the last check.
       if(rotationCounter < 0.15f){
           leftWheel.Rotate(wheelRotation);
           rightWheel.Rotate(wheelRotation);
       } else {
           Vector3 opposite = Vector3.right * deltaTime * WheelRotationSpeed * currentWheelRotationSpeed * -1.0f;
           rotationCounter = 0;
           // left
           if(this._transform.eulerAngles.y > lastRotation.y){
               leftWheel.Rotate(wheelRotation);
               rightWheel.Rotate(opposite);
           } else {
               // right
               leftWheel.Rotate(opposite);
               rightWheel.Rotate(wheelRotation);
           }
           lastRotation = this._transform.eulerAngles;
       }
        
        rotationCounter += deltaTime;
}

public virtual bool IsCloseEnough(Vector3 v1, Vector3 v2){
       // Matches x and z to one decimal place, falling back to whole numbers. Example: 10.04 and
       // 10.46 round to 10.0 and 10.5, which differ, but both round to 10, so that axis matches.
       // Math.Round uses banker's rounding, so 2.5 rounds to 2.
       bool x = System.Math.Round(v1.x, 1) == System.Math.Round(v2.x, 1);
       bool z = System.Math.Round(v1.z, 1) == System.Math.Round(v2.z, 1);
       
       if(!x)
          x = System.Math.Round(v1.x) == System.Math.Round(v2.x);
       if(!z)
          z = System.Math.Round(v1.z) == System.Math.Round(v2.z);
          
          return x && z;
          
}
}
