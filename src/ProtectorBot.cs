/*
 * A hovering guard robot that wanders an area, turns on the player, scans, speaks warning clips
 * and shocks whoever sets off its caution lasers. Awake caches components and audio sources and
 * hooks an event into the area's trigger. Start wires up the player objects and resets the scan
 * visuals, then either runs StartUp or, if the bot is already dead, leaves it inert. Update steers
 * and computes an upright torque that FixedUpdate applies as physics. Three endless coroutines
 * feed it speed, behaviour decisions and hover corrections through shared flags such as activated,
 * isTargetingPlayer and isCloseToPlayer. PickedUp, Released and Reactivate stop those loops while
 * the bot is carried and restart them afterwards.
 */
using System ;
using Boo.Lang ;
using System.Collections.Generic ;
using System.Collections ;
using UnityEngine ;
[System.Serializable]
public class ProtectorBot : MonoBehaviour
    {
    public  LayerMask  ScanLayerMask ;
    public  LayerMask  ScanLineLayerMask ;
    public  AudioClip  HoverSound ;
    public  float  HoverForce  =  10f;
    public  AudioClip  AnalyzeSound ;
    public  AudioClip  ElectricZapSound ;
    public  Light  ScanLight ;
    public  Color  ScanAlertColor ;
    public  Color  ScanDefaultColor ;
    public  Renderer  ScanPlane ;
    public  float  ScanDirectionDistance  =  15f;
    public  Collider  ProtectorBotArea ;
    public  bool  DoDebug ;
    public  float  Speed  =  5f;
    public  LayerMask  RaycastLayer ;
    /// <summary>
    /// Fire compares its target's tag with this value to choose between player limb damage and a
    /// plain Health decrease.
    /// </summary>
    public  string  PlayerTagIdentity  =  "Player";
    /// <summary>
    /// IsAttacking polls every laser each positioning tick, and HandlePositioning resets all of
    /// them after each Fire.
    /// </summary>
    public  CautionLaser[]  CautionLasers ;
    private  ParticleSystem  sparks ;
    private  AudioSource  hoverAudio ;
    private  AudioSource  analyzeAudio ;
    private  AudioSource  lightningAudio ;
    private  LightningBolt  lightningBolt ;
    private  PowerConsumer  powerConsumer ;
    private  InteractiveRobot  interactiveRobot ;
    private  AudioFilterManager  audioFilterManager ;
    private  Health  health ;
    private  ParticleSystem  thrust ;
    private  Transform  _transform ;
    private  Rigidbody  _rigidbody ;
    /// <summary>
    /// Gates Update, FixedUpdate and Scan. StartUp and Reactivate set it, and death or PickedUp
    /// clears it.
    /// </summary>
    private  bool  activated ;
    private  Headbob  playerHeadbob ;
    private  PlayerAttributes  playerAttributes ;
    private  PlayerManager  playerManager ;
    private  PlayerVocalAudio  playerVocalAudio ;
    private  PlayerInventory  playerInventory ;
    private  PhysicsFPSWalker  physicsFPSWalker ;
    private  PlayerAttributesFeedback  playerAttributesFeedback ;
    private  PlayerInteractiveRobot  playerInteractiveRobot ;
    private  float  powerLevel  =  99f;
    private  PlayerHelmet  playerHelmet ;
    private  RoboticVoice  roboticVoice ;
    private  GameDataManager  gameDataManager ;
    /// <summary>
    /// Together with uprightSpeed it sets how far ahead the upright correction looks in
    /// predictedUpModifier. uprightSpeed also scales the torque in FixedUpdate.
    /// </summary>
    private  float  uprightStability  =  1.3f;
    private  float  uprightSpeed  =  3.5f;
    /// <summary>
    /// Set once in Awake: 57.29578 × 1.3 / 3.5 ≈ 21.27. Update multiplies it by the angular speed
    /// to get the rotation angle it predicts.
    /// </summary>
    private  float  predictedUpModifier ;
    private  Light  strobeLight ;
    private  Transform  player ;
    private  float  CenterOfMassZ  =  -1f;
    private  CullingManager  cullingManager ;
    private  Transform  torso ;
    private  Transform  engine ;
    private  Transform  scanPlane ;
    private  Renderer  scanPlaneRenderer ;
    private  Transform  electroCoupler ;
    /// <summary>
    /// A zero vector here means no player target, as decided in UpdatePlayerPosition.
    /// </summary>
    private  Vector3  playerTarget ;
    /// <summary>
    /// The wander point, refreshed on each 0.3 s positioning tick while no player is targeted.
    /// </summary>
    private  Vector3  randomTarget ;
    private  AudioManager  audioManager ;
    private  bool  started ;
    private  bool  isTargetingPlayer ;
    private  bool  isMoving ;
    /// <summary>
    /// Computed each frame in Update and applied in FixedUpdate, so the physics step uses the
    /// latest prediction.
    /// </summary>
    private  Vector3  torqueVector ;
    /// <summary>
    /// Drives the torso's back-and-forth sweep over an 11.1 s cycle. It keeps counting even while
    /// the torso tracks the player.
    /// </summary>
    private  float  rotateCounter ;
    private  Vector3  currentTarget ;
    /// <summary>
    /// Written only by HandleAcceleration and read by FixedUpdate as the forward thrust.
    /// </summary>
    private  float  currentSpeed ;
    /// <summary>
    /// True when the squared distance to the player is below 120, i.e. within about 10.95 units.
    /// While it holds, FixedUpdate stops adding forward thrust.
    /// </summary>
    private  bool  isCloseToPlayer ;
    public  float  HoverCorrectionForce  =  0.4f;
    private  float  groundDistance ;
    /// <summary>
    /// Hover correction from PhysicsUtility, refreshed once a second and held in between.
    /// </summary>
    private  Vector3  travelDir ;
    /// <summary>
    /// Zero means unset. Any other value overrides the random wander point and raises speed to 4×
    /// Speed.
    /// </summary>
    private  Vector3  specialTarget  =  Vector3.zero;
    private  bool  isScanning ;
    private  bool  isFiring ;
    private  bool  reactivating ;
    private  bool  isPickedUp ;
    private  bool  stabalizing ;
    public ProtectorBot() {
        }
    /// <summary>
    /// Runs before Start and gathers only this object's parts and scene singletons. Player lookups
    /// wait for Start.
    /// </summary>
    public virtual void Awake() {
            _transform  =  transform;
            _rigidbody  =  ( (Rigidbody)_transform.GetComponent(typeof(Rigidbody)) );
            health  =  ( (Health)_transform.GetComponent(typeof(Health)) );
            // Without Health the bot cannot track death or invincibility, so Awake throws instead
            // of continuing.
            if( ! (bool)health )throw new UnityException ("Missing Health component!");
            audioManager  =  AudioManager.GetInstance();
            interactiveRobot  =  ( (InteractiveRobot)_transform.GetComponent(typeof(InteractiveRobot)) );
            // Three separate sources let the hover loop, the scan loop and the zap play at the
            // same time.
            hoverAudio  =  audioManager.AddAudioSource( ( (GameObject)_transform.gameObject ) , LowPassFilterLayer.Default,"_hover" );
            analyzeAudio  =  audioManager.AddAudioSource( ( (GameObject)_transform.gameObject ) , LowPassFilterLayer.Default,"_analyze" );
            lightningAudio  =  audioManager.AddAudioSource( ( (GameObject)_transform.gameObject ) , LowPassFilterLayer.Default,"_lightningaudio" );
            roboticVoice  =  ( (RoboticVoice)GameObject.FindWithTag("PlayerDataManager").GetComponent(typeof(RoboticVoice)) );
            audioFilterManager  =  ( (AudioFilterManager)GameObject.FindWithTag("GameDataManager").GetComponent(typeof(AudioFilterManager)) );
            GameObject _cullingManager  =  GameObject.Find("CullingManager");
            // The culling manager is optional. When it is absent the field stays null, and
            // HandleDeath skips culling registration.
            if( (bool)_cullingManager )cullingManager  =  ( (CullingManager)_cullingManager.GetComponent(typeof(CullingManager)) );
            ProtectorMonitorPlayerEvent monitorPlayerEvent  =  new ProtectorMonitorPlayerEvent(this);
            // The monitoring event gets this bot, but it is registered with the area's trigger
            // only when ProtectorBotArea is set.
            if( (bool)ProtectorBotArea ) {
                    MonitorPlayerTrigger monitorPlayerTrigger  =  ( (MonitorPlayerTrigger)ProtectorBotArea.GetComponent(typeof(MonitorPlayerTrigger)) );
                    monitorPlayerTrigger.AddPlayerTriggerEvent(((PlayerTriggerEvent)monitorPlayerEvent));
                    }
            predictedUpModifier  =  57.29578f * uprightStability / uprightSpeed;
            // Needs Torso/electrocoupler1 to exist. HandleDeath later swaps this attached part for
            // a loose object.
            electroCoupler  =  ( (Transform)((Transform)_transform.Find("Torso")).GetComponent(typeof(Transform)) ).Find("electrocoupler1").GetComponent(typeof(Transform)) as Transform;
            }
    public virtual void Start() {
            // The started flag makes repeat calls to Start do nothing.
            if( ! started ) {
                    if( ! (bool)ProtectorBotArea )DebugLogging.LogWarning("No ProtectorBotArea area set!");
                    torso  =  _transform.Find("Torso").transform;
                    engine  =  _transform.Find("Engine").transform;
                    gameDataManager  =  GameDataManager.GetInstance();
                    gameDataManager.Monitor(_transform);
                    powerConsumer  =  ( (PowerConsumer)_transform.GetComponent(typeof(PowerConsumer)) );
                    health.HandleDeathEvent(((Component)this));
                    lightningBolt  =  ( (LightningBolt)_transform.GetComponentInChildren(typeof(LightningBolt)) );
                    GameObject _player  =  GameObject.FindWithTag("Player");
                    // If no object has the Player tag, every player-related field stays null.
                    if( (bool)_player ) {
                            player  =  ( (Transform)_player.GetComponent(typeof(Transform)) );
                            playerManager  =  ( (PlayerManager)player.GetComponent(typeof(PlayerManager)) );
                            playerHeadbob  =  playerManager.GetHeadbob();
                            playerAttributes  =  playerManager.GetPlayerAttributes();
                            physicsFPSWalker  =  playerManager.GetPhysicsFPSWalker();
                            playerInventory  =  playerManager.GetPlayerInventory();
                            playerVocalAudio  =  playerManager.GetPlayerVocalAudio();
                            playerAttributesFeedback  =  playerManager.GetPlayerAttributesFeedback();
                            playerHelmet  =  playerManager.GetPlayerHelmet();
                            playerInteractiveRobot  =  playerManager.GetPlayerInteractiveRobot();
                            }
                    // The hover hum loops from the start. The analyze and zap sources are only set
                    // up here, and Scan, Fire and collisions play them.
                    hoverAudio.loop  =  true;
                    hoverAudio.minDistance  =  1.5f;
                    hoverAudio.clip  =  HoverSound;
                    hoverAudio.Play();
                    analyzeAudio.loop  =  true;
                    analyzeAudio.clip  =  AnalyzeSound;
                    lightningAudio.minDistance  =  2f;
                    lightningAudio.clip  =  ElectricZapSound;
                    ScanLight.enabled  =  false;
                    ScanLight.color  =  ScanDefaultColor;
                    ( (Renderer)ScanPlane.GetComponent(typeof(Renderer)) ).material.SetColor("_TintColor",ScanDefaultColor);
                    thrust  =  ( (ParticleSystem)( (Transform)_transform.Find("Engine/Thrust") ).GetComponent(typeof(ParticleSystem)) );
                    sparks  =  ( (ParticleSystem)( (Transform)_transform.Find("Torso/Sparks") ).GetComponent(typeof(ParticleSystem)) );
                    scanPlane  =  ( (Transform)_transform.Find("Torso/scanplane1").transform );
                    // The renderer toggled during scans comes from the ScanPlane field, while the
                    // transform Scan rotates is the Torso/scanplane1 child.
                    scanPlaneRenderer  =  ( (Renderer)ScanPlane.GetComponent(typeof(Renderer)) );
                    scanPlaneRenderer.enabled  =  false;
                    randomTarget  =  GetRandomTarget();
                    // A bot that is already dead gets its coupler hidden and no behaviour
                    // coroutines, so Update's activated gate keeps it still.
                    if( ! health.IsDead() )StartCoroutine(StartUp());else {
                            ( (Transform)electroCoupler ).gameObject.SetActive(false);
                            activated  =  false;
                            }
                    started  =  true;
                    }
            }
    /// <summary>
    /// activated is set before the short random delay, so Update steers at once while the three
    /// loops start 0.01–0.1 s later.
    /// </summary>
    public virtual IEnumerator StartUp() {
            activated  =  true;
            yield return ( (YieldInstruction)new WaitForSeconds((float)UnityEngine.Random.Range(0.01f,0.1f)) );
            StartCoroutine(HandleAcceleration());
            StartCoroutine(HandlePositioning());
            StartCoroutine(HandleHoverDistances());
    }
    /// <summary>
    /// A zero position clears player targeting, and any other position turns it on.
    /// </summary>
    public virtual void UpdatePlayerPosition(Vector3 pos) {
            playerTarget  =  pos;
            if( playerTarget == Vector3.zero )isTargetingPlayer  =  false;else isTargetingPlayer  =  true;
    }
    public virtual bool IsTargetingPlayer() {
            return isTargetingPlayer;
    }
    /// <summary>
    /// Everything here needs activated, an enabled component and power. Otherwise only isMoving is
    /// cleared.
    /// </summary>
    public virtual void Update() {
            if( activated && ( (Behaviour)this ).enabled && powerConsumer.HasPower() ) {
                    isMoving  =  true;
                    if( isTargetingPlayer )currentTarget  =  playerTarget;else currentTarget  =  randomTarget;
                    Vector3 _targetDir  =  currentTarget - _transform.position;
                    // Flattening the direction limits the body turn to yaw around world up.
                    _targetDir.y  =  0;
                    Quaternion _lookRotation  =  Quaternion.LookRotation(_targetDir);
                    _transform.rotation  =  Quaternion.Slerp(_transform.rotation,_lookRotation,Time.deltaTime * 2f);
                    // While tracking the player the torso slerps toward the target. Otherwise it
                    // sweeps at 25.3°/s for the first 5.3 s, then reverses at 19.4°/s until the
                    // counter passes 11.1 s and resets. That is about 134° out and 112° back, so
                    // it drifts about 22° each cycle.
                    if( isTargetingPlayer )torso.rotation  =  Quaternion.Slerp(torso.rotation,_lookRotation,Time.deltaTime);else {
                            if( rotateCounter >= 5.3f ) {
                                    torso.Rotate(Vector3.down * Time.deltaTime * 19.4f);
                                    if( rotateCounter > 11.1f )rotateCounter  =  0;
                                    }else {
                                    torso.Rotate(Vector3.up * Time.deltaTime * 25.3f);
                                    }
                            }
                    rotateCounter  +=  Time.deltaTime;
                    // Rotates the current up vector forward by the spin it is about to make. At
                    // 0.5 rad/s the angle is 0.5 × 21.27 ≈ 10.6° around the spin axis. Crossing
                    // the result with world up gives the axis that tips the body back upright.
                    Vector3 predictedUp  =  Quaternion.AngleAxis(_rigidbody.angularVelocity.magnitude * predictedUpModifier,_rigidbody.angularVelocity) * _transform.up;
                    torqueVector  =  Vector3.Cross(predictedUp,Vector3.up);
                    // Death is found here, and activated is cleared first, so later frames skip
                    // this block and HandleDeath runs once from this path.
                    if( health.IsDead() ) {
                            activated  =  false;
                            thrust.enableEmission  =  false;
                            hoverAudio.Stop();
                            analyzeAudio.Stop();
                            HandleDeath();
                            }
                    }else isMoving  =  false;
    }
    /// <summary>
    /// Forces go in FixedUpdate under the same gate as Update. The torque is scaled by uprightSpeed
    /// × 2 = 7.
    /// </summary>
    public virtual void FixedUpdate() {
            if( ( (Behaviour)this ).enabled && activated && powerConsumer.HasPower() ) {
                    // Near the player only the hover correction is applied, so the bot holds
                    // position instead of pushing in.
                    if( ! isCloseToPlayer )_rigidbody.AddRelativeForce(travelDir + _transform.forward * currentSpeed);else _rigidbody.AddRelativeForce(travelDir);
                    _rigidbody.AddTorque(torqueVector * uprightSpeed * 2f);
            }
    }
    /// <summary>
    /// Each cycle picks the speed every frame for 2.5 s, waits 0.5 s, halves the angular velocity
    /// to damp wobble, then waits another 0.5 s. The speed stays fixed during the waits.
    /// </summary>
    public virtual IEnumerator HandleAcceleration() {
            float counter  =  (float)default(float);
            while (true) {
                    if( ( (Behaviour)this ).enabled ) {
                            counter  =  0;
                            while (counter < 2.5f) {
                                    // Order sets priority: close, then targeting, then special
                                    // target, then plain wander. With Speed 5 that gives 4.5, 15,
                                    // 20 or 5.
                                    if( isCloseToPlayer )currentSpeed  =  Speed * 0.9f;else if( isTargetingPlayer )currentSpeed  =  Speed * 3f;else if( specialTarget != Vector3.zero )currentSpeed  =  Speed * 4f;else currentSpeed  =  Speed;
                                    counter  +=  Time.deltaTime;
                                    yield return null;
                                    }
                            yield return ( (YieldInstruction)new WaitForSeconds(0.5f) );
                            _rigidbody.angularVelocity  =  _rigidbody.angularVelocity * 0.5f;
                            }
                    yield return ( (YieldInstruction)new WaitForSeconds(0.5f) );
                    }
    }
    /// <summary>
    /// Returns false for an empty array, and true as soon as any laser reports its alarm.
    /// </summary>
    public virtual bool IsAttacking() {
            for (int i = 0; i < CautionLasers.Length; i++) {
                    if( CautionLasers[i].DidAlarmTrigger() )return true;
                    }
            return false;
    }
    /// <summary>
    /// Decides behaviour once every 0.3 s. The nested yields can stretch a tick while voice clips,
    /// scans or firing finish.
    /// </summary>
    public virtual IEnumerator HandlePositioning() {
            int scanCounter  =  0;
            string[] clips  =  (string[])new string[]{"UnauthorizedAccess","PleaseEvacuateTheArea","YouAreTrespassing"};
            while (true) {
                    if( ((Behaviour)this).enabled ) {
                            if( isTargetingPlayer ) {
                                    // Squared distance below 120 means within about 10.95 units.
                                    isCloseToPlayer  =  (_transform.position - player.position).sqrMagnitude < 120;
                                    if( isCloseToPlayer ) {
                                            if( IsAttacking() ) {
                                                    // isFiring stops re-entry. The scan and warning clip
                                                    // are skipped if a scan is already running.
                                                    if( ! isFiring ) {
                                                            if( ! isScanning ) {
                                                                    while (interactiveRobot.IsPlaying()) {
                                                                            yield return null;
                                                                            }
                                                                    // The scan is started without waiting, so it sweeps
                                                                    // while the warning clip plays.
                                                                    StartCoroutine(Scan());
                                                                    // Yielding on StartCoroutine waits until the
                                                                    // player's robot is free and the clip has finished
                                                                    // before Fire.
                                                                    yield return StartCoroutine(playerInteractiveRobot.WaitUntilNotBusy());
                                                                    yield return StartCoroutine(playerInteractiveRobot.PlayAudioClip(clips[UnityEngine.Random.Range(0,((System.Array)clips).Length)],interactiveRobot));
                                                                    }
                                                            yield return StartCoroutine(Fire(player));
                                                            // Alarms are cleared after every shot, whether or
                                                            // not the target was in range, so one more trigger
                                                            // is needed before the next shot.
                                                            foreach (CautionLaser cautionLaser in CautionLasers) {
                                                                    cautionLaser.ResetAlarmTriggered();
                                                                    }
                                                            yield return ( (YieldInstruction)new WaitForSeconds(2f) );
                                                            }
                                                    }else {
                                                    if( ! isScanning ) {
                                                            // Trace: on the first close tick the counter is 0,
                                                            // so nothing happens and it becomes 1. The next tick
                                                            // scans, and ticks 2–19 pass. At 20 it scans and
                                                            // resets to 0, and the increment makes it 1. That
                                                            // tick is skipped because the 2 s scan is still
                                                            // running, so scans come about every 20 ticks.
                                                            if( scanCounter == 1 || scanCounter >= 20 ) {
                                                                    // A voice line comes before about 70% of these
                                                                    // scans.
                                                                    if( UnityEngine.Random.value > 0.3f ) {
                                                                            while (interactiveRobot.IsPlaying()) {
                                                                                    yield return null;
                                                                                    }
                                                                            yield return StartCoroutine(playerInteractiveRobot.WaitUntilNotBusy());
                                                                            yield return StartCoroutine(playerInteractiveRobot.PlayAudioClip(clips[UnityEngine.Random.Range(0,((System.Array)clips).Length)],interactiveRobot));
                                                                            }
                                                                    StartCoroutine(Scan());
                                                                    if( scanCounter >= 20 )scanCounter  =  0;
                                                                    }
                                                            }
                                                    scanCounter++;
                                                    }
                                            }
                                    }else {
                                    // Without a player target the wander point changes every tick,
                                    // so the bot keeps turning toward new spots.
                                    randomTarget  =  GetRandomTarget();
                                    isCloseToPlayer  =  false;
                                    }
                            }
                    yield return ( (YieldInstruction)new WaitForSeconds(0.3f) );
                    }
    }
    public virtual IEnumerator HandleHoverDistances() {
            while (true) {
                    // A distance argument of 4.5 and HoverCorrectionForce go to PhysicsUtility.
                    // The result stands until the next one-second refresh.
                    if( ( (Behaviour)this ).enabled )travelDir  =  PhysicsUtility.GetHoverDirection(_rigidbody,_transform.position,4.5f,HoverCorrectionForce,RaycastLayer);
                    yield return ( (YieldInstruction)new WaitForSeconds(1f) );
                    }
    }
    public virtual Vector3 GetRandomTarget() {
            // Priority: special target, then a random point in the area's bounds, then a point
            // within ±5 on x and z around the bot.
            if( specialTarget != Vector3.zero )return specialTarget;else if( (bool)ProtectorBotArea ) {
                    Vector3 rangeCenter  =  ProtectorBotArea.bounds.center;
                    Vector3 bounds  =  ProtectorBotArea.bounds.extents;
                    // Example: center (10,2,10) and extents (4,1,6) give x in 6–14, z in 4–16 and
                    // y set to 0. Update flattens the height anyway.
                    rangeCenter  +=  new Vector3(UnityEngine.Random.Range(-bounds.x,bounds.x),0f,UnityEngine.Random.Range(-bounds.z,bounds.z));
                    rangeCenter.y  =  0;
                    return rangeCenter;
                    }else return _transform.position + new Vector3(UnityEngine.Random.Range(-5f,5f),0f,UnityEngine.Random.Range(-5f,5f));
    }
    public virtual void SetSpecialTarget(Vector3 pos) {
            specialTarget  =  pos;
            // Clearing the special target makes the bot invincible, and setting one makes it
            // vulnerable. The wander point itself changes only at the next positioning tick.
            if( pos == Vector3.zero )health.SetInvincible(true);else health.SetInvincible(false);
    }
    /// <summary>
    /// Squared distance on the x–z plane, ignoring height. (0,5,0) and (3,0,4) give 25.
    /// </summary>
    private  float GetTargetDistance(Vector3 v1, Vector3 v2) {
            Vector2 _2d1  =  new Vector2(v1.x,v1.z);
            Vector2 _2d2  =  new Vector2(v2.x,v2.z);
            return ( _2d1 - _2d2 ).sqrMagnitude;
    }
    public virtual IEnumerator Scan() {
            // If the gate fails, the coroutine ends at once and isScanning stays false.
            if( activated && ( (Behaviour)this ).enabled && powerConsumer.HasPower() ) {
                    isScanning  =  true;
                    ScanLight.enabled  =  true;
                    scanPlaneRenderer.enabled  =  true;
                    analyzeAudio.clip  =  AnalyzeSound;
                    analyzeAudio.loop  =  true;
                    analyzeAudio.Play();
                    float counter  =  (float)default(float);
                    Vector3 dirVector  =  Vector3.right;
                    // The plane tilts 14°/s about its local x axis for one second, then back for
                    // one second, ending about where it began.
                    while (counter < 2f) {
                            if( counter > 1f )dirVector  =  Vector3.left;
                            scanPlane.Rotate(dirVector * Time.deltaTime * (float)14);
                            counter  +=  Time.deltaTime;
                            yield return null;
                            }
                    scanPlaneRenderer.enabled  =  false;
                    ScanLight.enabled  =  false;
                    analyzeAudio.Stop();
                    isScanning  =  false;
                    }
    }
    /// <summary>
    /// isFiring is true for the whole coroutine. Beyond squared distance 300, about 17.3 units,
    /// nothing happens and the flag clears at once.
    /// </summary>
    public virtual IEnumerator Fire(Transform target) {
            isFiring  =  true;
            if( ( _transform.position - target.position ).sqrMagnitude < 300 ) {
                    ScanLight.enabled  =  true;
                    lightningBolt.target  =  target;
                    lightningAudio.clip  =  ElectricZapSound;
                    lightningAudio.minDistance  =  3f;
                    lightningAudio.loop  =  true;
                    lightningAudio.Play();
                    lightningBolt.Enable();
                    if( ( (Component)target ).CompareTag(PlayerTagIdentity) ) {
                            StartCoroutine(playerHeadbob.Shake(0.75f,0.3f));
                            // The body hits the head and the increment clause hits the torso.
                            // Three iterations give three maximum hits to each.
                            for (int i = 0; i < 3; playerAttributesFeedback.TakeDamageMax(HealthBodyPart.Torso,_transform.position) , i++) {
                                    playerAttributesFeedback.TakeDamageMax(HealthBodyPart.Head,_transform.position);
                                    }
                            // One arm is chosen 50/50 for a fourth hit before the sleep shock.
                            if( UnityEngine.Random.value > 0.5f )playerAttributesFeedback.TakeDamageMax(HealthBodyPart.RightArm,_transform.position);else playerAttributesFeedback.TakeDamageMax(HealthBodyPart.LeftArm,_transform.position);
                            StartCoroutine(playerAttributesFeedback.DoSleepShock());
                            }else {
                            // A non-player target is only hurt if it has a Health component.
                            Health eh  =  ( (Health)( (Component)target ).GetComponent(typeof(Health)) );
                            if( (bool)eh )eh.Decrease(HealthDamageType.Electrocute);
                            }
                    // The bolt, zap loop and light stay on for 0.5 s.
                    yield return ( (YieldInstruction)new WaitForSeconds(0.5f) );
                    lightningBolt.Disable();
                    lightningAudio.Stop();
                    ScanLight.enabled  =  false;
                    }
            isFiring  =  false;
    }
    public virtual void PickedUp() {
            activated  =  false;
            // The fallback lookup covers a pickup that happens before Start has assigned thrust.
            if( ! (bool)thrust )thrust  =  ( (ParticleSystem)( (Transform)_transform.Find("Engine/Thrust") ).GetComponent(typeof(ParticleSystem)) );
            thrust.enableEmission  =  false;
            isPickedUp  =  true;
            // Stopping all coroutines also ends any Reactivate that is still waiting. reactivating
            // is cleared in that case, so the next Released starts a new one.
            StopAllCoroutines();
            reactivating  =  false;
    }
    public virtual void Released() {
            isPickedUp  =  false;
            // The flag stops a second Reactivate from stacking while one is already waiting.
            if( ! reactivating )StartCoroutine(Reactivate());
    }
    public virtual IEnumerator Reactivate() {
            // A dead bot never reactivates, and reactivating stays false for it.
            if( ! health.IsDead() ) {
                    reactivating  =  true;
                    yield return ( (YieldInstruction)new WaitForSeconds(5f) );
                    // If the bot was picked up again during the 5 s wait, it stays inactive.
                    // PickedUp clears reactivating, so a later release restarts it.
                    if( ! isPickedUp ) {
                            // All behaviour flags are reset so the restarted loops begin from a
                            // neutral wander state. StartUp then sets activated again and restarts
                            // the three loops.
                            activated  =  true;
                            isTargetingPlayer  =  false;
                            isFiring  =  false;
                            isMoving  =  false;
                            isCloseToPlayer  =  false;
                            isScanning  =  false;
                            stabalizing  =  false;
                            thrust.enableEmission  =  true;
                            _rigidbody.drag  =  1f;
                            _rigidbody.angularDrag  =  0.5f;
                            reactivating  =  false;
                            StartCoroutine(StartUp());
                            }
                    }
    }
    public virtual void HandleDeath() {
            // The attached coupler is active only until the first death, so the loose replacement
            // is created once, at the same position and rotation.
            if( ( (Component)electroCoupler ).gameObject.activeSelf ) {
                    GameObject newElectroCoupler  =  gameDataManager.CreateObjectFromResources("ElectroCoupler1");
                    newElectroCoupler.transform.position  =  electroCoupler.position;
                    newElectroCoupler.transform.rotation  =  electroCoupler.rotation;
                    ( (Component)electroCoupler ).gameObject.SetActive(false);
                    // The new object is registered with audio, culling (when present) and audio
                    // filtering so it behaves like other scene objects.
                    audioManager.RegisterTransform(newElectroCoupler.transform);
                    Cullee cullee  =  ( (Cullee)newElectroCoupler.GetComponent(typeof(Cullee)) );
                    if( (bool)cullingManager )cullingManager.RegisterCullee(cullee);
                    audioFilterManager.UpdateAudioFiltering(cullee);
                    }
            // Sparks start only if they are not already playing.
            if( ! sparks.isPlaying )sparks.Play();
            thrust.enableEmission  =  false;
            hoverAudio.Stop();
            analyzeAudio.Stop();
    }
    public virtual void OnCollisionEnter(Collision col) {
            // There is no activated or health check here, so any player contact shocks whenever
            // the zap source is idle. The isPlaying test stops repeat shocks while a clip runs.
            if( col != null && col.contacts.Length > 0 && col.gameObject.CompareTag("Player") && ! lightningAudio.isPlaying ) {
                    lightningAudio.clip  =  ElectricZapSound;
                    lightningAudio.minDistance  =  1.5f;
                    lightningAudio.loop  =  false;
                    lightningAudio.Play();
                    StartCoroutine(playerHeadbob.Shake(0.75f,0.06f));
                    // A minimum hit to the head and the torso, plus one arm chosen 50/50.
                    playerAttributesFeedback.TakeDamageMin(HealthBodyPart.Head,_transform.position);
                    playerAttributesFeedback.TakeDamageMin(HealthBodyPart.Torso,_transform.position);
                    if( UnityEngine.Random.value > 0.5f )playerAttributesFeedback.TakeDamageMin(HealthBodyPart.RightArm,_transform.position);else playerAttributesFeedback.TakeDamageMin(HealthBodyPart.LeftArm,_transform.position);
                    }
    }
    /// <summary>
    /// After 0.1 s the velocity moves toward zero by deltaTime per physics step until it is exactly
    /// zero. With a 0.02 s step, 2 m/s takes 100 steps, about 2 s.
    /// </summary>
    public virtual IEnumerator Stabalize() {
            yield return ( (YieldInstruction)new WaitForSeconds(0.1f) );
            stabalizing  =  true;
            while (true) {
                    if( _rigidbody.velocity == Vector3.zero )break;
                    _rigidbody.velocity  =  Vector3.MoveTowards(_rigidbody.velocity,Vector3.zero,Time.deltaTime);
                    yield return ( (YieldInstruction)new WaitForFixedUpdate() );
                    }
            stabalizing  =  false;
    }
    }
