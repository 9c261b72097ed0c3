/*
 * Runs the behaviour of a fighting creature. Once per scan interval it fills a foe list and sums
 * nearby foe and friend strength. Every frame it either attacks the lowest-energy foe when hungry,
 * or flees when scared. When neither applies it wanders, turns away from obstacles and rests now
 * and then. DoAction's result stops wandering, and one shared counter keeps turns from
 * overlapping. Start launches every loop unless the game data records this NPC as dead, and each
 * loop ends once _active goes false.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class NPC : MonoBehaviour {
		private string transformName;
		/// <summary>
		/// Energy starts at 90 and every energy setter clamps it to 0–100. IsHungry needs it below
		/// 60, so from scan costs alone (about 0.0055 per scan) the drop of 30 takes around 5,500
		/// scans.
		/// </summary>
		private float energy = 90;
		private Health _health;
		private Transform _transform;
		private Animation _animation;
		private bool isUpsideDown;
		private float nearbyFoeStrength = 0;
		private float nearbyFriendStrength = 0;
		/// <summary>
		/// This list is rebuilt on each scan, and DoAction reads it every frame in between, so
		/// targets can be up to one scan interval old.
		/// </summary>
		private List<NPC> foes = new List<NPC>();
		private float scanRadius = 5;
		private bool _active = true;
		public float ScanRate = 1.0f;
		public float ActionRate = 0.1f;
		public float WanderRate = 0.2f;
		private bool performingAction;
		private float wanderCounter = 0;
		private float damageDistance = 1;
		private float attackTurnSpeedModifier = 3;
		private Transform lastNearest;
		private float strength;
		private bool turnAround = false;
		private bool forceTurn = false;
		private bool isResting = false;
		private float restCounter = 0;
		private float restingCounter = 0;
		private bool debug = false;
		private float turnDir = 180;
		private float maxAttackHeight = 1;
		private Vector3 lastPosition = Vector3.zero;
		private float lastPositionCounter = 0;
		private GameDataManager gameDataManager;
		/// <summary>
		/// This counter is shared by all DoRotate coroutines. While it is above zero, a new
		/// DoRotate call returns at once instead of stacking a second turn.
		/// </summary>
		private float rotateCounter = 0;
		private float damageCounter = 0;
		private bool isAttacking = false;
	
		public virtual Transform GetTransform() {
			return _transform;
		}

		public virtual void Awake() {
			_transform = transform;
			
			_animation = (Animation)_transform.GetComponent(typeof(Animation));
			
			_health = (Health)_transform.GetComponent(typeof(Health));
			// The GameObject must carry a Health component, because every health method here reads
			// it.
			_health.HandleDeathEvent(this);
			
			// The handler is removed again in OnDestroy, or on a Death or ExitGame load, so a
			// destroyed NPC gets no callbacks.
			SceneManager.sceneLoaded += OnSceneLoaded;
		}
		
		public virtual void OnDestroy() {
			SceneManager.sceneLoaded -= OnSceneLoaded;
		}
	
		public virtual GameDataManager GetGameDataManager() {
			return gameDataManager;
		}
		
		public virtual void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode) {
			if(loadedScene.name == "Death" || loadedScene.name == "ExitGame") {
				SceneManager.sceneLoaded -= OnSceneLoaded;
			}
			// Intro, Death and ExitGame loads skip registration; any other scene fetches the
			// manager again through Health and re-registers this transform.
			if(loadedScene.name != "Death" && loadedScene.name != "ExitGame" && loadedScene.name != "Introduction") {
				gameDataManager = _health.GetGameDataManager();
				gameDataManager.Monitor(_transform);
			}
		}
	
		public virtual void Start() {
			gameDataManager = GameDataManager.GetInstance();
			gameDataManager.Monitor(_transform);
			
			// If previously defeated, deactivate
			if(gameDataManager.IsDead(_transform.gameObject)) {
				_active = false;
			}
			else {
				// Only a living NPC starts its loops. A recorded-dead one stays inert with _active
				// false.
				DoWork();
			}
		}
		
		/// <summary>
		/// Starts the four loops that drive the NPC. Each loop exits once _active is false, and
		/// HandleDeath also stops them at once.
		/// </summary>
		public virtual void DoWork() {
			// Start wander randomizer
			StartCoroutine(RandomizeWanderTurnDirection());
			
			// Spread out event hits
			new WaitForSeconds(Random.Range(0.1f, 1));
			
			// Start scanning for nearby enemies at interval
			StartCoroutine(StartScanNearby());
			
			// Start action repeater
			StartCoroutine(StartDoAction());
			
			// Start wander repeater
			StartCoroutine(StartWander());
		}
		
		public virtual void HandleDeath() {
			_active = false;
			StopAllCoroutines();
		}
	
		private IEnumerator StartScanNearby() {
			// Each NPC gets its own offset. With ScanRate 1 it scans every 1.01–1.1 s, so a crowd
			// of NPCs doesn't all scan on the same frame.
			float randomRate = Random.Range(0.01f, 0.1f);
			
			while(_active) {
				if(enabled && _active) {
					ScanNearby();
				}
				yield return new WaitForSeconds(ScanRate + randomRate);
			}
		}
		
		private IEnumerator StartDoAction() {
			float upsideDownCounter = 0;
			
			while(_active) {
				if(enabled) {
					// This loop yields every frame, so deltaTime adds up to real time and the
					// upside-down test runs about twice a second.
					upsideDownCounter += Time.deltaTime;
					
					if(upsideDownCounter >= 0.5f) {
						// A negative dot product means the NPC is tipped past 90 degrees. While
						// this flag is set, attacks, fleeing and wander turns are all skipped.
						isUpsideDown = Vector3.Dot(_transform.up, Vector3.up) < 0;
						upsideDownCounter = 0;
					}
					
					if(_transform.gameObject.activeInHierarchy && _active) {
						performingAction = DoAction();
					}
				}
				
				yield return null;
			}
		}
		
		private IEnumerator StartWander() {
			float randomRate = Random.Range(0.01f, 0.1f);

			while(_active) {
				if(enabled && !performingAction && _active) {
					Wander();
				}
				yield return new WaitForSeconds(WanderRate + randomRate);
			}
		}
		
		/// <summary>
		/// Turns started in alternate seconds go opposite ways. While the component is disabled,
		/// this loop only polls every 5 s.
		/// </summary>
		private IEnumerator RandomizeWanderTurnDirection() {
			while(_active) {
				if(enabled) {
					turnDir = 180;
					yield return new WaitForSeconds(1);
				
					turnDir = -180;
					yield return new WaitForSeconds(1);
				}
				else {
					yield return new WaitForSeconds(5);
				}
			}
		}
		
		public virtual void SetMaxAttackHeight(float maxAttackHeight) {
			this.maxAttackHeight = maxAttackHeight;
		}
	
		public virtual void SetDebug(bool debug) {
			this.debug = debug;
		}
	
		public virtual void SetAttackTurnSpeedModifier(float mod) {
			attackTurnSpeedModifier = mod;
		}
	
		public virtual void SetDamageDistance(float dis) {
			damageDistance = dis;
		}
	
		public virtual void SetActive(bool active) {
			_active = active;
		}
		
		public virtual bool IsActive() {
			return _active;
		}
	
		public virtual void SetScanRadius(float radius) {
			scanRadius = radius;
		}
		
		public virtual bool IsUpsideDown() {
			return isUpsideDown;
		}
	
		public virtual string GetDatagraphInfo() {
			string color = "red";
			string color2 = "red";
			
			// For example, health 80 gives green/blue, 60 gives yellow, 30 gives red and 0.05
			// gives black; anything from 0.1 up to 50 stays red.
			if(_health.Amount > 75) {
				color = "green";
				color2 = "blue";
			}
			else if(_health.Amount > 50) {
				color = "yellow";
				color2 = "yellow";
			}
			else if(_health.Amount < 0.1f) {
				color = "black";
				color2 = "black";
			}
			
			return "HEALTH:<color=" + color + ">•</color>  <color=" + color2 + ">•</color> ";
		}
		
		public virtual void SetTransformName(string transformName) {
			this.transformName = transformName;
		}
		
		public virtual void SetHealth(float health) {
			_health.Amount = health;
		}
		
		public virtual float GetHealth() {
			return _health.Amount;
		}
		
		public virtual void DecreaseHealth(float amount) {
			_health.Decrease(HealthDamageType.Collision);
		}
		
		public virtual void IncreaseHealth(float amount) {
			_health.Increase(amount);
		}
		
		public virtual void SetEnergyLevel(float energy) {
			this.energy = Mathf.Clamp(energy, 0, 100);
		}
		
		public virtual void DecreaseEnergy(float amount) {
			energy = Mathf.Clamp(energy - amount, 0, 100);
		}
		
		public virtual void IncreaseEnergy(float amount) {
			energy = Mathf.Clamp(energy + amount, 0, 100);
		}
		
		public virtual float GetStrength() {
			return strength;
		}
		
		public virtual void SetStrength(float strength) {
			this.strength = strength;
		}
		
		public virtual bool IsResting() {
			return isResting;
		}
		
		public virtual void StopResting() {
			isResting = false;
		}
		
		public virtual bool IsTurning() {
			return turnAround;
		}
		
		public virtual void SetForceTurn(bool ft) {
			forceTurn = ft;
		}
		
		private void Wander() {
			// Calls arrive about WanderRate apart, so adding it approximates elapsed time. At 0.2
			// s the 10–15 threshold is reached after roughly 46–69 calls.
			restCounter += Time.deltaTime + WanderRate;
			Transform hitTransform;
			Vector3 fwd = _transform.TransformDirection(Vector3.forward);
			RaycastHit hit;
			
			// Hits on itself or on WanderIgnore objects leave turnAround as it was. Any other hit
			// within 4 units sets it, and a clear path falls back to forceTurn.
			if(Physics.Raycast(_transform.position, fwd, out hit, 4)) {
				hitTransform = hit.transform;
				
				if(hitTransform == _transform) {
				}
				else if(!hitTransform.CompareTag("WanderIgnore")) {
					turnAround = true;
				}
			}
			else {
				turnAround = forceTurn;
			}
			
			if(turnAround && !IsUpsideDown())
				StartCoroutine(DoRotate(turnDir * 0.5f));
				
			// Periodically rest during wandering
			if(restCounter >= Random.Range(10f, 15f)) {
				isResting = true;
				// Only one frame's deltaTime is added per call. At 60 fps, reaching 0.5–1.2 takes
				// about 30–70 calls, several seconds of rest.
				restingCounter += Time.deltaTime;
				turnAround = false;
			}
			
			// Stop resting after a random amount of time
			if(restingCounter >= Random.Range(0.5f, 1.2f)) {
				isResting = false;
				restingCounter = 0;
				restCounter = 0;
			}
		}
		
		public virtual IEnumerator DoRotate(float turnDir) {
			// The coroutine ends early when resting starts, because the rotate loop checks
			// IsResting.
			if(rotateCounter > 0) yield break;
			
			float secs = Random.Range(1f, 1.5f);
			
			while(_active && !(rotateCounter >= secs || IsResting())) {
				rotateCounter += Time.deltaTime;
				_transform.Rotate(new Vector3(0, turnDir, 0) * Time.deltaTime * 0.5f);
				yield return null;
			}
			
			rotateCounter = 0;
		}
	
		public virtual void ApplyDamage(NPC npc) {
			// For example, an attacker with strength 4 and energy 50 and a roll of 0.5 gives
			// 0.5*54/2 = 13.5, so the attacker gains 8.1 health.
			float combinedDamage = Random.Range(0.3f, 0.9f) * (npc.GetStrength() + npc.GetEnergyLevel()) / 2;
			
			_health.Decrease(HealthDamageType.Collision);
			npc.IncreaseHealth(combinedDamage * 0.6f);
			
			// Energy moves from this NPC to the attacker: 40 energy times 0.05 moves 2.
			float energyConsumed = GetEnergyLevel() * Random.Range(0.02f, 0.09f);
			DecreaseEnergy(energyConsumed);
			npc.IncreaseEnergy(energyConsumed);
			
			// The flag is set on the NPC being hit and cleared by its next scan. While it is set,
			// DoAction won't turn this NPC toward its own target.
			isAttacking = true;
		}
		
		public virtual bool IsScared() {
			// For example, a Normal (4) next to one Strong (6) is scared, because foe strength 6
			// is more than 4.
			return _health.Amount <= 25 || nearbyFoeStrength > GetStrength();
		}
		
		public virtual bool IsDead() {
			return _health.Amount <= 0.01f;
		}
		
		public virtual bool IsConsumed() {
			return energy <= 0.01f;
		}
	
		public virtual float GetScanFrequency() {
			return energy * 0.005f;
		}

		private void ScanNearby() {
			isAttacking = false;
			nearbyFoeStrength = 0;
			nearbyFriendStrength = 0;
			
			// Comparison is by runtime type, so Normal, Strong and Weak each count the other two
			// as foes.
			System.Type selfType = GetType();
			foes.Clear();
			
			// Get all nearby npcs
			Collider[] hitColliders = Physics.OverlapSphere(_transform.position, scanRadius);
			int i = 0;
			
			while(i < hitColliders.Length) {
				if(hitColliders[i]) {
					// Ignore NPCs that are counted as sticking to walls/ceilings
					if(hitColliders[i].transform.position.y > _transform.position.y + maxAttackHeight) {
						i++;
						continue;
					}
					
					NPC npc = (NPC)hitColliders[i].gameObject.GetComponent(typeof(NPC));
					
					if(npc) {
						System.Type otherType = npc.GetType();
					
						if(otherType != selfType) {
							nearbyFoeStrength += npc.GetStrength();
							foes.Add(npc);
						}
						else if(otherType == selfType && npc.GetStrength() == GetStrength()) {
							nearbyFriendStrength += npc.GetStrength();
						}
						else if(npc.GetStrength() < GetStrength()) { // Target slightly weaker fellow NPCs
							foes.Add(npc);
						}
					}
				}
				
				i++;
			}
			
			DecreaseEnergy(Random.Range(0.003f, 0.008f));
		}
	
		public virtual bool IsCrossFadingAnimation() {
			int result = 0;
			
			// The result is true when two or more states play at once, as during a crossfade.
			foreach(AnimationState state in _animation) {
				if(_animation.IsPlaying(state.name)) result++;
			}
			
			return result > 1;
		}
		
		public virtual bool HasTarget() {
			bool hasTarget = (foes.Count > 0);
			
			if(hasTarget) {
				// For example, a Normal counting its own 4 as friend strength targets a lone Weak
				// (1.5) but not a Strong (6).
				hasTarget = (nearbyFriendStrength >= nearbyFoeStrength); // Check if too strong to deal with; leaving hasTarget false is a breathing period
			}
			
			return hasTarget;
		}
		
		public virtual bool IsAttacking() {
			return isAttacking;
		}
	
		private bool DoAction() {
			// Hunger is checked first, so the attack branch wins over fleeing.
			if(IsHungry() && _active && !IsConsumed() && HasTarget() && !IsUpsideDown()) {
				NPC targetNpc = null;
				
				// Target the foe with the least energy
				targetNpc = foes[foes.Count - 1];
				float minHealth = targetNpc.GetEnergyLevel();
			
				foreach(NPC foe in foes) {
					if(foe.GetEnergyLevel() < minHealth) {
						targetNpc = foe;
						minHealth = foe.GetEnergyLevel();
					}
				}
				
				if(targetNpc) {
					StopResting();
					Transform targetTransform = targetNpc.transform;
					// Squared distances avoid a square root. With damageDistance 1, a hit needs
					// the target within 1 unit.
					float dis = (_transform.position - targetTransform.position).sqrMagnitude;
					
					Quaternion lookat = Quaternion.LookRotation(targetTransform.position - _transform.position);
					// Dropping these components removes pitch and roll, so the NPC only turns
					// about the vertical axis.
					lookat.x = 0;
					lookat.z = 0;
					
					// No turn ability
					if(!IsAttacking()) _transform.rotation = Quaternion.Slerp(_transform.rotation, lookat, Time.deltaTime * attackTurnSpeedModifier);
					
					if(dis < damageDistance * damageDistance) {
						damageCounter += Time.deltaTime;
						isAttacking = true;
						
						// The threshold is drawn again each frame, so a hit lands after roughly
						// 0.5–1 s in range.
						if(damageCounter >= Random.Range(0.5f, 1f)) {
							NPC enemy = (NPC)targetTransform.gameObject.GetComponent(typeof(NPC));
							// The target's ApplyDamage takes this attacker, so health and energy
							// flow to the attacker.
							enemy.ApplyDamage(this);
							damageCounter = 0;
						}
					}
				}
					
				return true;
			}
			else if(IsScared() && _active && !IsConsumed() && !IsUpsideDown()) {
				if(foes.Count > 0) {
					NPC targetNpc = foes[0] as NPC;
				
					if(targetNpc) {
						StopResting();
						Vector3 fwd = _transform.TransformDirection(Vector3.forward);
						RaycastHit hit;
					
						// With an obstacle within 3 units, the NPC turns at 90 degrees per second
						// instead of steering.
						if(Physics.Raycast(_transform.position, fwd, out hit, 3)) {
							StartCoroutine(DoRotate(turnDir));
						}
						else {
							// Copying the foe's own facing makes this NPC head the same way the
							// foe faces, not toward it.
							Quaternion lookat = targetNpc.transform.rotation;
							lookat.x = 0;
							lookat.z = 0;
							_transform.rotation = Quaternion.Slerp(_transform.rotation, lookat, Time.deltaTime * 0.8f);
						}
					}
				}
				
				// The branch returns true even with no foes, so Wander stays paused the whole time
				// the NPC is scared.
				return true;
			}
			
			return false;
		}
	
		public virtual bool IsHungry() {
			return energy < 60;
		}
		
		public virtual float GetEnergyLevel() {
			return energy;
		}
}
