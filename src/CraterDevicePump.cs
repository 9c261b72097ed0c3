/*
 * Animates a powered pump on a repeating cycle and plays its audio. While the pump is on and has
 * power, Update advances a counter through a sine wave whose period is a slightly randomised wait
 * times 6.01 seconds. In the positive half, the pump spins up and plays its rotate loop, with a
 * burst sound and particles near the peak. In the negative half, it spins down. The sine value
 * also pushes it back and forth along its local z axis. The on/off state is saved per GameObject
 * in GameDataManager and restored in Start, and Activate toggles it.
 */
using global::System;
using global::System.Collections;
using global::Boo.Lang;
using global::UnityEngine;
using global::UnityScript.Lang;

[Serializable]
public class CraterDevicePump : MonoBehaviour
{
    private Transform _transform;
        
        public float RotateSpeed;
        
        public ParticleSystem particles;
        
        public AudioClip BurstSound;
        
        public AudioClip RotateSound;
        
        public AudioClip MotorSound;
        
        private AudioSource burstAudio;
        
        private AudioSource rotateAudio;
        
        private AudioSource motorAudio;
        
        private PowerConsumer powerConsumer;
        
        public float BurstPitch;
        
        public float RotatePitch;
        
        public float MotorPitch;
        
        private GameDataManager gameDataManager;
        
        /// <summary>
        /// Defaults to true. Start replaces it with the saved state, using this value as the
        /// fallback.
        /// </summary>
        private bool isOn;
        
        /// <summary>
        /// The current spin rate. It stays between 0 and RotateSpeed, and RotateSpeed is also the
        /// rate it gains or loses per second.
        /// </summary>
        private float rotateSpeed;
        
        /// <summary>
        /// The sine value for this frame, in the range -1 to 1. It sets the phase of the cycle and
        /// the distance moved along z.
        /// </summary>
        private float s;
        
        private float counter;
        
        /// <summary>
        /// Randomised per instance in Awake to between 0.96 and 1.01, giving a cycle of about 5.77
        /// to 6.07 seconds, so several pumps drift out of step.
        /// </summary>
        private float wait;
        
        public CraterDevicePump()
        {
            RotateSpeed = 10f;
            BurstPitch = 1f;
            RotatePitch = 1f;
            MotorPitch = 1f;
            isOn = true;
            wait = 1f;
        }
        
        public virtual void Awake()
        {
            _transform = transform;
            powerConsumer = ((PowerConsumer)(((Component)(_transform)).GetComponent(typeof(PowerConsumer))));
            gameDataManager = GameDataManager.GetInstance();
            AudioManager audioManager;
            audioManager = AudioManager.GetInstance();
            // Three separate sources let the burst sound play while the rotate and motor loops
            // keep running.
            burstAudio = audioManager.AddAudioSource(((Component)(_transform)).gameObject, LowPassFilterLayer.Default, "_burst");
            rotateAudio = audioManager.AddAudioSource(((Component)(_transform)).gameObject, LowPassFilterLayer.Default, "_rotate");
            motorAudio = audioManager.AddAudioSource(((Component)(_transform)).gameObject, LowPassFilterLayer.Default, "_motor");
            burstAudio.clip = BurstSound;
            rotateAudio.clip = RotateSound;
            motorAudio.clip = MotorSound;
            rotateAudio.loop = true;
            motorAudio.loop = true;
            burstAudio.pitch = BurstPitch;
            rotateAudio.pitch = RotatePitch;
            motorAudio.pitch = MotorPitch;
            burstAudio.minDistance = 0.8f;
            rotateAudio.minDistance = 6f;
            motorAudio.minDistance = 3.5f;
            wait = UnityEngine.Random.Range(0.96f, 1.01f);
        }
        
        public virtual void Start()
        {
            // Relies on Awake having run first to set gameDataManager.
            isOn = gameDataManager.GetData(((Component)(_transform)).gameObject, isOn);
        }
        
        /// <summary>
        /// Saves the new state at once, so it survives a reload, then yields for one frame.
        /// </summary>
        public virtual IEnumerator Activate()
        {
            isOn = !isOn;
            gameDataManager.SetData(((Component)(_transform)).gameObject, isOn);
            yield return null;
        }
        
        public virtual void Update()
        {
            if (enabled == true)
            {
                if ((isOn 
                            && (((powerConsumer.HasPower() == true)) 
                            == true)))
                {
                    if ((((((!motorAudio.isPlaying)) && 
                                ((((motorAudio.enabled == true)) 
                                    == true)))) 
                                == true))
                    {
                        motorAudio.Play();
                    }
                    // counter runs from 0 up to about wait*6.01 before being reset. It is scaled
                    // so that span maps to 2π, so s goes through one positive and one
                    // negative half of the sine each cycle.
                    s = ((float)(Math.Sin(((double)(counter * 2f * Mathf.PI / (wait*6.01f))))));
                    if (s > 0)
                    {
                        if ((((((!rotateAudio.isPlaying)) && 
                                    ((((rotateAudio.enabled == true)) 
                                        == true)))) 
                                    == true))
                        {
                            rotateAudio.Play();
                        }
                        // At s of 0.9 or more, spin speed is held. Example: with wait 1 and
                        // counter 1.5, s = sin(2π·1.5/6.01) ≈ 1.0, so speed does not change that
                        // frame.
                        if (s < 0.9f)
                        {
                            rotateSpeed = Mathf.Clamp((rotateSpeed + (Time.deltaTime*RotateSpeed)), ((float)(0)), RotateSpeed);
                            // Inside the 0.7 to 0.9 band, Play is called on every frame, which
                            // restarts the burst clip. Above 0.85, one particle is emitted per
                            // frame.
                            if (s > 0.7f)
                            {
                                if ((((burstAudio.enabled == true)) 
                                            == true))
                                {
                                    burstAudio.Play();
                                }
                                if (s > 0.85f)
                                {
                                    particles.enableEmission = true;
                                    particles.Emit(1);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Also covers s exactly 0, at the start of each cycle.
                        rotateSpeed = Mathf.Clamp((rotateSpeed - (Time.deltaTime*RotateSpeed)), ((float)(0)), RotateSpeed);
                        particles.enableEmission = false;
                        if ((((rotateAudio.isPlaying == true)) 
                                    == true))
                        {
                            rotateAudio.Stop();
                        }
                    }
                    _transform.Rotate(new Vector3(((float)(0)), ((float)(0)), ((float)(1))) * rotateSpeed*Time.deltaTime);
                    // Forward motion in the positive half roughly cancels the backward motion in
                    // the negative half, so the pump oscillates in place.
                    _transform.Translate(new Vector3(((float)(0)), ((float)(0)), ((float)(1)))*Time.deltaTime*s);
                    // Power is drawn once per completed cycle. The counter resets before this
                    // frame's deltaTime is added.
                    if (counter >= wait*6.01f)
                    {
                        powerConsumer.UsePowerPerSecond(6.01f);
                        counter = 0;
                    }
                    counter += Time.deltaTime;
                }
                else
                {
                    // Without power or when switched off, the pump stops rotating and its loops
                    // stop, but rotateSpeed keeps its last value for when it runs again.
                    if ((rotateAudio.isPlaying == true))
                    {
                        rotateAudio.Stop();
                    }
                    if ((motorAudio.isPlaying == true))
                    {
                        motorAudio.Stop();
                    }
                }
            }
        }
    public virtual void Main() {}
}
