/*
 * Reveals a set of culling areas once a linked game event has been recorded as done, and keeps
 * them hidden until then. Start picks the linked event object, taking the AI voice trigger first,
 * then the local trigger zone, then the narrative talk zone, and reads its GUID. Update then polls
 * GameDataManager for that object's saved state about once every CounterMaxTimer seconds. When the
 * state turns true, the areas are shown and a player-data flag keyed by the GUID is saved, so
 * later sessions skip polling.
 */
using UnityEngine;
using System;
using SimpleJSON;

[Serializable]
public class CullingTriggerEvent : MonoBehaviour {

	public	AIVoiceTrigger AIVoiceTriggerEvent;
	public	NarrativeTalkZone NarrativeTalkZoneEvent;
	public	LocalTriggerZone LocalTriggerZoneEvent;
	public	CullingArea[] CullingAreas;
	public	float CounterMaxTimer = 1.0f;
	private	GameDataManager gameDataManager;
	private	Transform _transform;
	private	GameObject eventGameObject;
	private	String eventGUID;
	private	float counter = 0.0f;
	private	bool finished = false;

	public CullingTriggerEvent () {

	}

    /// CullingTriggerEvent...Awake: overridden monobehaviour Awake event.
	public virtual void Awake() {
		_transform = base.transform;
		gameDataManager = GameDataManager.GetInstance();
	}

    /// CullingTriggerEvent...Start: overridden monobehaviour Start event.
	public virtual void Start() {

		// AIVoiceTriggerEvent takes precedence, then LocalTriggerZoneEvent, then NarrativeTalkZoneEvent.
		if(AIVoiceTriggerEvent) {
			// The GUID comes from a GameDataSerializable component on the event's transform and
			// forms the saved completion key.
			eventGUID = ((GameDataSerializable)AIVoiceTriggerEvent.GetTransform().GetComponent(typeof(GameDataSerializable))).GUID;
			eventGameObject = AIVoiceTriggerEvent.GetTransform().gameObject;
		}
		else if(LocalTriggerZoneEvent) {
			eventGUID = ((GameDataSerializable)LocalTriggerZoneEvent.GetTransform().GetComponent(typeof(GameDataSerializable))).GUID;
			eventGameObject = LocalTriggerZoneEvent.GetTransform().gameObject;
		}
		else if(NarrativeTalkZoneEvent) {
			eventGUID = ((GameDataSerializable)NarrativeTalkZoneEvent.transform.GetComponent(typeof(GameDataSerializable))).GUID;
			eventGameObject = NarrativeTalkZoneEvent.transform.gameObject;
		}

		if(!eventGameObject) {
			// With none of the three events assigned there is nothing to poll, so Start fails.
			throw new UnityException("Invalid CullingTriggerEvent: missing trigger event game object");
		}

		_transform.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
		// A flag saved earlier marks the event done, so in this session Update never polls or
		// touches the areas.
		finished = gameDataManager.GetPlayerData("culling_trigger_event_" + eventGUID, false);
	}

    /// CullingTriggerEvent...Update: overriden monobehaviour Update event.
	public virtual void Update() {
		
		if(!finished) {
			// Example: with CounterMaxTimer 1.0 and frames of about 0.0167 seconds, a poll happens
			// roughly every 61 frames.
			if(counter > CounterMaxTimer) {
				counter = 0.0f;

				if(gameDataManager.GetData(eventGameObject, false)) {
					UpdateCullingAreas(true);

					finished = true;
					gameDataManager.SetPlayerData("culling_trigger_event_" + eventGUID, finished);
				}
				else {
					// Until the event is done, every poll hides the areas again.
					UpdateCullingAreas(false);					
				}
			}
			counter += Time.deltaTime;
		}
	}

	private void UpdateCullingAreas(bool visible) {

 		for (int i = 0; i < CullingAreas.Length; ++i) {
 			if(visible) {
 				CullingAreas[i].SetCullingAreaState (CullingAreaState.Show);
 			}
 			else {
 				CullingAreas[i].SetCullingAreaState (CullingAreaState.Hide);
 			}
 		}
	}

    /// CullingTriggerEvent...OnDrawGizmos: overridden monobehaviour OnDrawGizmos
    ///                                       drawing a faint debug sphere at the trigger event position.
    public virtual void OnDrawGizmos() {
        
		// draw mesh position
		Gizmos.color = Color.blue;
		Color color = Gizmos.color;
        var alpha = 0.1F;
        color.a = alpha;
        Gizmos.color = color;
		Gizmos.DrawWireSphere(transform.position, 1.0F);
    }
}
