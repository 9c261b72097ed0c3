/*
 * Drives a pod status panel and a short terminal-focus interaction. Activate focuses the player on
 * this terminal, then WaitActivated holds it for up to 8 seconds. When that time runs out it calls
 * Exit, unless Exit was already called by the cancel button. Update redraws the panel text roughly
 * once per second. The text shows the activation text, an error, a no-pod notice, or the pressure
 * line followed by vitals. The heartbeat clip plays only during the first 9 seconds after Start.
 */
using UnityEngine;
using TMPro;
using Rewired;
using System.Collections;
using System.Text;

[System.Serializable]
public class HibernationPodMonitor : MonoBehaviour
{
	public string Description;
	public bool IsError;
	public bool NoPodAttached;
	public TextMeshPro PanelText;
	[TextArea(3,7)]
	public string DisplayActivateText;
	public AudioClip HeartbeatAudio;
	public AudioClip BeepAudio;

	private Player replayer;
	private Transform _transform;

	private PlayerManager playerManager;
	
	private AudioSource podAudio;

	private bool activated;
	private bool isBusy;
	private bool heartbeatMonitorEnabled = true;
	private float heartbeatCounter;
	private bool showBeat;
	private string pressure;

	private bool forcedExit;

	public virtual void Awake () 
	{
		_transform = transform;
		replayer = ReInput.players.GetPlayer(0);

		// Get the player and appropriate attributes
		Transform playerTransform = (Transform) GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
		playerManager = (PlayerManager) playerTransform.GetComponent(typeof(PlayerManager));

		AudioManager audioManager = AudioManager.GetInstance();
		podAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_pod");
	}

	public virtual IEnumerator Activate()
	{
		if(!isBusy)
		{
			activated = true;
			// isBusy is set before the focus yield, so calls made during focusing or the wait are
			// ignored until WaitActivated clears it.
			isBusy = true;
			yield return StartCoroutine(playerManager.FocusOnTerminal(_transform, null));
			
			StartCoroutine(WaitActivated());
		}
	}

	public virtual IEnumerator WaitActivated()
	{
		forcedExit = false;

		float counter = 0;
		while(counter < 8f)
		{
			counter += Time.deltaTime;
			if(forcedExit)
			{
				break;
			}
			yield return null;
		}
		// Exit is called only on timeout. When it was already called, the unfocus has been
		// requested, so it is not repeated.
		if(!forcedExit) Exit();
		activated = false;
		isBusy = false;
	}

	public virtual IEnumerator Start()
	{	
		// Disable the heartbeat monitor after 9 seconds
		yield return new WaitForSeconds(9f);
		heartbeatMonitorEnabled = false;
	}

	public virtual void Exit()
	{
		forcedExit = true;
		if(playerManager.IsFocussedOnTerminal()) StartCoroutine(playerManager.UnfocusOnTerminal());
	}

	public virtual void Update()
	{
		if(isBusy)
		{
			// Rewired action 1 of player 0 cancels the interaction only while busy.
			if(replayer.GetButtonDown(1))
			{
				Exit();
			}
		}

		// Only update the GUI text occasionally so it doesn't flicker
		if(heartbeatCounter > 1f)
		{
			// The panel is rebuilt only when over a second has accumulated since the last redraw.
			StringBuilder displayString = new StringBuilder();
			if(activated)
			{
				displayString.Append(DisplayActivateText);
			}
			else if(IsError)
			{
				displayString.Append("<color=red>Error</color>\n");
				displayString.Append(Description);
			}
			else if(NoPodAttached)
			{
				displayString.Append("<color=orange>No Pod Attached</color>\n");
				displayString.Append(Description);
			}
			else
			{
				// The heartbeat plays only if it is still enabled, the source is enabled and
				// nothing is playing. Volume and clip are reassigned only when a different clip is
				// loaded.
				if(heartbeatMonitorEnabled && podAudio.enabled && !podAudio.isPlaying)
				{
					if(podAudio.clip != HeartbeatAudio)
					{
						podAudio.volume = 0.5f;
						podAudio.clip = HeartbeatAudio;
						podAudio.loop = false;
					}
					podAudio.Play();
				}

				// showBeat flips on every redraw, so the "+" marker appears on every other update.
				if(showBeat)
				{
					displayString.Append(pressure);
					displayString.Append("+\n");
					displayString.Append(Description);
				}
				else
				{
					displayString.Append(pressure);
					displayString.Append("\n");
					displayString.Append(Description);
				}
			}

			// Display Vitals
			displayString.Append("\n");
			displayString.Append("REM-V: ");
			// heartbeatCounter here is the time since the last redraw, just over 1 second. For
			// example, 1.02 shows REM-V as 0.8 (1.02 × 0.74 = 0.7548) and BIO-V as 1.02, so both
			// values follow frame timing.
			displayString.Append((heartbeatCounter * 0.74f).ToString("f1"));
			displayString.Append("\n");
			displayString.Append("BIO-V: ");
			displayString.Append(heartbeatCounter.ToString("f2"));

			PanelText.text = displayString.ToString();

			showBeat = !showBeat;
			heartbeatCounter = 0;
		}

		heartbeatCounter += Time.deltaTime;
	}
}
