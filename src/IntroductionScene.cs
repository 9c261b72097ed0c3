/*
 * Runs the introduction questionnaire. A coroutine pages through rows of seven strings, three
 * question lines and four answer options, shown on text meshes. It reads E, Tab and Backspace each
 * frame, stores the highlighted answer as player-data thresholds, and loads FlatCrater after the
 * last row. Meanwhile, Update bobs the tablet on a sine curve. The questionnaire loop and
 * HandleProcessing share the row index count, and HandleProcessing sets isBusy to pause input
 * while it animates text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class IntroductionScene : MonoBehaviour {
	public float TabletModifier = .2f;
	public Transform Tablet;
	public AudioClip[] KeyboardSounds;
	public TextMesh Question1;
	public TextMesh Question2;
	public TextMesh Question3;
			
	public TextMesh Answer1;
	public TextMesh Answer2;
	public TextMesh Answer3;
	public TextMesh Answer4;
	
	private SceneManagerHelper sceneManagerHelper;
	
	private AudioSource introAudio;
	private GameDataManager gameDataManager;
	/// <summary>
	/// Accumulated seconds, fed to Mathf.Sin in Update.
	/// </summary>
	private float counter;
	private int count = 0;
	private bool isBusy;
	
	public void Awake () {
		AudioManager audioManager = AudioManager.GetInstance();
		introAudio = audioManager.AddAudioSource(transform.gameObject, LowPassFilterLayer.Default, "_intro");
	}
	
	public void Start () {
		gameDataManager = GameDataManager.GetInstance();
		sceneManagerHelper = (SceneManagerHelper)transform.GetComponent(typeof(SceneManagerHelper));
		StartCoroutine(HandleQuestionnaire());
	}	
	
	public void Update () {
		counter += Time.deltaTime;
		// The velocity is proportional to sin(counter), so the position follows a cosine wave with
		// a period of about 6.28 s. With TabletModifier .2, the tablet travels 0.4 units peak to
		// peak.
		Tablet.Translate(Vector3.up * Time.deltaTime * TabletModifier * Mathf.Sin(counter));
	}
	
	public IEnumerator HandleQuestionnaire () {
		List<string[]> questions = new List<string[]>();
		string[] vals;
		vals = questions[count];
		// Row layout: indices 0–2 are the question lines and 3–6 are the four answers.
		Question1.text = vals[0];
		Question2.text = vals[1];
		Question3.text = vals[2];
		
		Answer1.text = vals[3];
		Answer2.text = vals[4];
		Answer3.text = vals[5];
		Answer4.text = vals[6];
		
		bool pressedE = false;
		// tabIndex (0–3) marks which answer is highlighted. backEnabled turns off Backspace once
		// the last row is reached.
		int tabIndex = 0;
		bool backEnabled = true;
		
		while(true) {
			// While isBusy is true the whole body is skipped, so neither input nor the row redraw
			// overwrites the text HandleProcessing writes.
			if(isBusy == false) {
				pressedE = false;

				if(Input.GetKeyDown(KeyCode.E)) {
					// The click starts only if none is playing, so rapid key presses do not cut
					// off the previous sound.
					if(!introAudio.isPlaying) {
						introAudio.clip = KeyboardSounds[Random.Range(0, KeyboardSounds.Length)];
						introAudio.Play();
					}
					pressedE = true;
				}
				if(backEnabled && Input.GetKeyDown(KeyCode.Backspace)) {
					if(!introAudio.isPlaying) {
						introAudio.clip = KeyboardSounds[Random.Range(0, KeyboardSounds.Length)];
						introAudio.Play();
					}
					// The clamp keeps count from going below 0, so pressing Backspace on the first
					// row leaves it at 0.
					count = Mathf.Clamp(count - 1, 0, questions.Count);
				}
				
				if(Input.GetKeyDown(KeyCode.Tab)) {
					if(!introAudio.isPlaying) {
						introAudio.clip = KeyboardSounds[Random.Range(0, KeyboardSounds.Length)];
						introAudio.Play();
					}
					tabIndex++;
					// Tab cycles the highlight 0→1→2→3→0.
					if(tabIndex > 3) tabIndex = 0;
				}	
				
				if(pressedE) {
					// The current answer texts are saved, so the highlighted option carries the
					// angle brackets that SaveAnswers matches against.
					SaveAnswers(Answer1.text, Answer2.text, Answer3.text, Answer4.text, tabIndex);
					// Advancing is capped at questions.Count, the value that ends the loop below.
					count = Mathf.Clamp(count + 1, 0, questions.Count);
					tabIndex = 0;
					pressedE = false;
				}
				
				if(count == questions.Count) {
					break;
				} else {
					// Reaching the last row turns off Backspace for good, since backEnabled is
					// never set back to true.
					if(count == questions.Count - 1) backEnabled = false;
					
					vals = questions[count];
					Question1.text = vals[0];
					Question2.text = vals[1];
					Question3.text = vals[2];
					
					// The row type comes from the first question line. "Processing" rows show raw
					// text and start the animation, "Q" rows highlight the tabbed answer, and any
					// other row shows raw text.
					if(Question1.text.StartsWith("Processing")) {
						Answer1.text = vals[3];
						Answer2.text = vals[4];
						Answer3.text = vals[5];
						Answer4.text = vals[6];
						// StartCoroutine runs HandleProcessing up to its first wait, so isBusy is
						// already true on the next frame and the row is not restarted.
						StartCoroutine(HandleProcessing());
					} else if(Question1.text.StartsWith("Q")) {
						Answer1.text = formatSelectedAnswer(1, vals[3], tabIndex);
						Answer2.text = formatSelectedAnswer(2, vals[4], tabIndex);
						Answer3.text = formatSelectedAnswer(3, vals[5], tabIndex);
						Answer4.text = formatSelectedAnswer(4, vals[6], tabIndex);
					} else {
						Answer1.text = vals[3];
						Answer2.text = vals[4];
						Answer3.text = vals[5];
						Answer4.text = vals[6];
					}
				}
			}
			yield return null;
		}
		
		// A one-second pause after the last row before the scene loads.
		yield return new WaitForSeconds(1f);
		sceneManagerHelper.LoadLevel("FlatCrater");
	}

	/// <summary>
	/// Only the answer at tabIndex is examined, and it is compared with exact bracketed strings. A
	/// match writes one to four threshold keys, and no match writes nothing. For example, tabIndex
	/// 2 with "&lt;Homely&gt;" sets stamina_tired_threshold to 55.3 and oxygen_choke_threshold to
	/// 20.4. Different options write different values to the same keys.
	/// </summary>
	public void SaveAnswers(string answer1, string answer2, string answer3, string answer4, int tabIndex) {
		if(tabIndex == 0) {
			if(answer1 == "<Independent>") {
				gameDataManager.SetPlayerData("sanity_anxiety_threshold", 45.2f);
			} else if(answer1 == "<Observant>") {
				gameDataManager.SetPlayerData("sanity_panic_threshold", 20.1f);
			} else if(answer1 == "<Agile>") {
				gameDataManager.SetPlayerData("stamina_tired_threshold", 35.4f);
				gameDataManager.SetPlayerData("oxygen_choke_threshold", 10.5f);
			} else if(answer1 == "<In 5 minutes>") {
				gameDataManager.SetPlayerData("stamina_exhausted_threshold", 10.2f);
				gameDataManager.SetPlayerData("oxygen_pass_out_threshold", 5.3f);
			} else if(answer1 == "<Burger and soda>") {
				gameDataManager.SetPlayerData("hunger_threshold", 35.3f);
				gameDataManager.SetPlayerData("hunger_starving_threshold", 10.7f);
				gameDataManager.SetPlayerData("thirst_threshold", 35.2f);
				gameDataManager.SetPlayerData("thirst_dehydration_threshold", 10.3f);
			} else if(answer1 == "<In credits>") {
				gameDataManager.SetPlayerData("health_injured_threshold", 12.5f);
			}
		} else if(tabIndex == 1) {
			if(answer2 == "<Sensible>") {
				gameDataManager.SetPlayerData("sanity_anxiety_threshold", 50.1f);
			} else if(answer2 == "<Rational>") {
				gameDataManager.SetPlayerData("sanity_panic_threshold", 15.2f);
			} else if(answer2 == "<Hardy>") {
				gameDataManager.SetPlayerData("stamina_tired_threshold", 40.3f);
				gameDataManager.SetPlayerData("oxygen_choke_threshold", 15.4f);
			} else if(answer2 == "<In 9 minutes>") {
				gameDataManager.SetPlayerData("stamina_exhausted_threshold", 15.5f);
				gameDataManager.SetPlayerData("oxygen_pass_out_threshold", 10.6f);
			} else if(answer2 == "<Steak and beer>") {
				gameDataManager.SetPlayerData("hunger_threshold", 40.7f);
				gameDataManager.SetPlayerData("hunger_starving_threshold", 15.8f);
				gameDataManager.SetPlayerData("thirst_threshold", 40.9f);
				gameDataManager.SetPlayerData("thirst_dehydration_threshold", 15.1f);
			} else if(answer2 == "<In cash>") {
				gameDataManager.SetPlayerData("health_injured_threshold", 15.2f);
			}
		} else if(tabIndex == 2) {
			if(answer3 == "<Careless>") {
				gameDataManager.SetPlayerData("sanity_anxiety_threshold", 30.1f);
			} else if(answer3 == "<Skeptical>") {
				gameDataManager.SetPlayerData("sanity_panic_threshold", 25.2f);
			} else if(answer3 == "<Homely>") {
				gameDataManager.SetPlayerData("stamina_tired_threshold", 55.3f);
				gameDataManager.SetPlayerData("oxygen_choke_threshold", 20.4f);
			} else if(answer3 == "<In 15 minutes>") {
				gameDataManager.SetPlayerData("stamina_exhausted_threshold", 22.5f);
				gameDataManager.SetPlayerData("oxygen_pass_out_threshold", 15.6f);
			} else if(answer3 == "<Chicken and juice>") {
				gameDataManager.SetPlayerData("hunger_threshold", 45.7f);
				gameDataManager.SetPlayerData("hunger_starving_threshold", 20.8f);
				gameDataManager.SetPlayerData("thirst_threshold", 45.9f);
				gameDataManager.SetPlayerData("thirst_dehydration_threshold", 20.1f);
			} else if(answer3 == "<Charity donation>") {
				gameDataManager.SetPlayerData("health_injured_threshold", 5.2f);
			}
		} else if(tabIndex == 3) {
			if(answer4 == "<Impulsive>") {
				gameDataManager.SetPlayerData("sanity_anxiety_threshold", 60.1f);
			} else if(answer4 == "<Irrational>") {
				gameDataManager.SetPlayerData("sanity_panic_threshold", 30.2f);
			} else if(answer4 == "<Frail>") {
				gameDataManager.SetPlayerData("stamina_tired_threshold", 60.3f);
				gameDataManager.SetPlayerData("oxygen_choke_threshold", 25.4f);
			} else if(answer4 == "<Prefer to walk>") {
				gameDataManager.SetPlayerData("stamina_exhausted_threshold", 30.5f);
				gameDataManager.SetPlayerData("oxygen_pass_out_threshold", 20.6f);
			} else if(answer4 == "<Tofu and tea>") {
				gameDataManager.SetPlayerData("hunger_threshold", 50.7f);
				gameDataManager.SetPlayerData("hunger_starving_threshold", 25.8f);
				gameDataManager.SetPlayerData("thirst_threshold", 50.9f);
				gameDataManager.SetPlayerData("thirst_dehydration_threshold", 25.1f);
			} else if(answer4 == "<Corp. donation>") {
				gameDataManager.SetPlayerData("health_injured_threshold", 14.1f);
			}
		}	
	}
	
	
	/// <summary>
	/// The text animation takes 9 seconds in total (2+1+1+1+1+2+1) while input is paused.
	/// </summary>
	public IEnumerator HandleProcessing() {
		isBusy = true;
		yield return new WaitForSeconds(2f);
		Question2.text = "More processing...";
		yield return new WaitForSeconds(1f);
		Question3.text = "Scan locations...";
		yield return new WaitForSeconds(1f);
		Answer1.text = "...Thobos...";
		yield return new WaitForSeconds(1f);
		Answer2.text = "...Gurin...";
		yield return new WaitForSeconds(1f);
		Answer3.text = "...Naic...";
		yield return new WaitForSeconds(2f);
		Answer4.text = "Location found.";
		yield return new WaitForSeconds(1f);
		isBusy = false;
		// Incrementing count here moves past the processing row without an E press, so the loop
		// shows the next row on its next unpaused frame.
		count++;
	}
	
	
	/// <summary>
	/// answerPos is 1-based while tabIndex is 0-based. For example, tabIndex 2 wraps answer 3, so
	/// "Homely" becomes "&lt;Homely&gt;".
	/// </summary>
	public string formatSelectedAnswer(int answerPos, string txt, int tabIndex) {
		if(answerPos == tabIndex + 1) {
			return "<" + txt + ">";
		} else {
			return txt;
		}
	}
}
