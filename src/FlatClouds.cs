/*
 * Scrolls the cloud texture sideways over time and can cycle the material colour between two fade
 * colours. timeCounter grows in Update and sets the texture offset. Start loads timeCounter from
 * GameDataManager so the scroll position carries over between loads, and HandleFades saves it
 * after each fade.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class FlatClouds : MonoBehaviour {

	public Color FadeOutColor;
	public Color FadeInColor;
	
	public float FadeDuration;
	
	public Color CloudColor;
	
	public float OffsetModifier = 0.05f;
	
	private Material mat;

	private Transform _transform;
	
	private GameDataManager gameDataManager;
	private GameDataSerializable gameDataSerializable;
	
	private float timeCounter;
	
	public void Awake() {
		_transform = this.transform;
		
		gameDataManager = GameDataManager.GetInstance();
		
		gameDataSerializable = (GameDataSerializable)_transform.GetComponent(typeof(GameDataSerializable));
	}
	// Use this for initialization
	public void Start () {
		// sharedMaterial is the material asset itself, so every renderer using it gets the colour
		// and offset changes.
		mat = ((Renderer)((Transform)this.transform).GetComponent(typeof(Renderer))).sharedMaterial;
		
		// The current value, 0, is the default when nothing has been stored.
		timeCounter = gameDataManager.GetData(_transform.gameObject, timeCounter);
		
		mat.SetColor("_Color", CloudColor);
		
	}
	
	public IEnumerator HandleFades() {
		// Alternates fade-out and fade-in for as long as the coroutine runs.
		while (true) {
			yield return StartCoroutine(FadeOut());
			gameDataManager.SetData(_transform.gameObject, timeCounter);
			yield return StartCoroutine(FadeIn());
			gameDataManager.SetData(_transform.gameObject, timeCounter);
		}
	}
	
	public IEnumerator FadeOut() {
		var duration = FadeDuration;
		var startTime = Time.time;
		var timeDiff = (Time.time - startTime);
		
		var amount = 0f;
		Color clr = default(Color);
		// With FadeDuration 2, one second in gives an amount of 0.5, the midpoint colour. The last
		// pass can exceed 1, and Color.Lerp clamps it to the end colour. With a duration of 0 the
		// loop never runs and the colour is left unchanged.
		while (timeDiff < duration) {
			timeDiff = (Time.time - startTime);
			amount = timeDiff/duration;
			
			clr = Color.Lerp(FadeInColor,FadeOutColor,amount);
			
			mat.SetColor("_Color", clr);
			
			yield return null;
		}
		
	}
	
	public IEnumerator FadeIn() {
		var duration = FadeDuration;
		var startTime = Time.time;
		var timeDiff = (Time.time - startTime);
		
		var amount = 0f;
		Color clr = default(Color);
		while (timeDiff < duration) {
			timeDiff = (Time.time - startTime);
			amount = timeDiff/duration;
			
			clr = Color.Lerp(FadeOutColor,FadeInColor,amount);
			
			mat.SetColor("_Color", clr);
			
			yield return null;
		}
		
	}
	
	
	// Update is called once per frame
	public void Update () {
		timeCounter += Time.deltaTime;
		// At an OffsetModifier of 0.05, 20 s of counter gives an offset of 1.0.
		mat.SetTextureOffset("_MainTex", new Vector2(timeCounter * OffsetModifier, 0));
	}
}
