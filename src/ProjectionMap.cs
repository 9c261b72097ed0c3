/*
 * Projects text labels onto the HUD over each PointOfInterest in the scene while the projection is
 * on and the player is investigating. On each ordinary scene load, LoadPointOfInterests pairs
 * every PointOfInterest found with one label from ProjectMapTexts, in order. HandleUIAction
 * switches the projection on or off only when the helmet is powered. Every frame, Update
 * repositions the visible labels. About once a second it also rewrites their distance text and
 * fades them by range.
 */
using System.Text;
using TMPro;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class IconPOI
{
	public TextMeshProUGUI textMesh;
	public RectTransform rectTransform;
	public float displayDistance;
	public Transform poiTransform;
	public PointOfInterest pointOfInterest;
}

[System.Serializable]
public class ProjectionMap:MonoBehaviour
{
	public TextMeshProUGUI[] ProjectMapTexts;
	public AudioClip EnableSoundFX;
	private Transform _transform;
	private PlayerHelmet playerHelmet;
	private PlayerUI playerUI;
	private Camera playerGameCamera;
	private Transform playerGameCameraTransform;
	private GameTime gameTime;
	private PlayerManager playerManager;
	private AudioSource projectionAudio;
	private List<IconPOI> iconPOIs;
	private RectTransform hudCanvas;
	private bool isOn;
	private float poiCounter;
	
	public ProjectionMap()
	{
		iconPOIs=new List<IconPOI>();
		// A negative counter makes the first HandlePointOfInterests call refresh the text
		// immediately.
		poiCounter=-1;
	}

	public virtual void Awake()
	{
		_transform=transform;
		playerHelmet=(_transform.GetComponent(typeof(PlayerHelmet)) as PlayerHelmet);
		// Expects PlayerUI and PlayerManager three levels up, and the camera on the direct parent.
		playerUI=(_transform.parent.parent.parent.GetComponent(typeof(PlayerUI)) as PlayerUI);
		playerManager=(_transform.parent.parent.parent.GetComponent(typeof(PlayerManager)) as PlayerManager);
		playerGameCamera=(_transform.parent.GetComponent(typeof(Camera)) as Camera);
		playerGameCameraTransform=(playerGameCamera.GetComponent(typeof(Transform)) as Transform);
		gameTime=((GameDataManager.GetInstance().transform).GetComponent(typeof(GameTime)) as GameTime);
		AudioManager audioManager=AudioManager.GetInstance();
		projectionAudio=audioManager.AddAudioSource(_transform.gameObject,LowPassFilterLayer.Default,"_projection");
		UnityEngine.SceneManagement.SceneManager.sceneLoaded+=OnSceneLoaded;
	}
	
	public virtual void LoadPointOfInterests()
	{
		// Every label is blanked and hidden first, so labels left without a point of interest stay
		// invisible.
		foreach(TextMeshProUGUI ui in ProjectMapTexts)
		{
			ui.text=string.Empty;
			ui.enabled=false;
		}
		
		iconPOIs.Clear();
		
		PointOfInterest[] pointOfInterests=((UnityEngine.Object[])UnityEngine.Object.FindObjectsOfType(typeof(PointOfInterest))) as PointOfInterest[];
		if(pointOfInterests!=null && pointOfInterests.Length > 0)
		{
			// Labels are used one per point, in order, so ProjectMapTexts needs at least as many
			// entries as there are PointOfInterest objects, or indexing throws.
			int textIndex=0;
			foreach(PointOfInterest poi in pointOfInterests)
			{
				IconPOI icon=new IconPOI();
				icon.textMesh=ProjectMapTexts[textIndex];
				icon.rectTransform=((icon.textMesh.transform).GetComponent(typeof(RectTransform)) as RectTransform);
				icon.displayDistance=500.0f;
				icon.poiTransform=poi.transform;
				icon.pointOfInterest=poi;
				// Shows "0m" until the first timed refresh writes the real distance.
				icon.textMesh.text=poi.Desc+"\n<size=75%>0m</size>";
				iconPOIs.Add(icon);
				textIndex++;
			}
		}
	}

	public virtual void OnSceneLoaded(UnityEngine.SceneManagement.Scene loadedScene, UnityEngine.SceneManagement.LoadSceneMode mode)
	{
		if(loadedScene.name=="Death" || loadedScene.name=="ExitGame" || loadedScene.name=="EscapeLoadGame")
		{
			UnityEngine.SceneManagement.SceneManager.sceneLoaded-=OnSceneLoaded;
		}
		// Scenes named "Introduction" keep the subscription but skip reloading. The three scenes
		// that unsubscribe above also skip reloading.
		if(loadedScene.name!="Death" && loadedScene.name!="ExitGame" && loadedScene.name!="Introduction" && loadedScene.name!="EscapeLoadGame")
		{
			LoadPointOfInterests();
		}
	}

	public virtual void OnDestroy()
	{
	}
	
	public virtual void Start()
	{
		hudCanvas=((GameObject.Find("HUDCanvas")).GetComponent(typeof(RectTransform)) as RectTransform);
	}
	
	public virtual bool IsOn()
	{
		return isOn;
	}
	
	public virtual bool IsValidUIAction(UIAction uiAction)
	{
		return (uiAction==UIAction.CompassOn || uiAction==UIAction.CompassOff);
	}
	
	public virtual IEnumerator HandleUIAction(UIAction uiAction)
	{
		// is the helmet powered?
		if(playerHelmet.IsPowered())
		{
			if(uiAction==UIAction.CompassOn)
			{
				yield return StartCoroutine(TurnOn());
			}
			else if(uiAction==UIAction.CompassOff)
			{
				yield return StartCoroutine(TurnOff());
			}
		}
	}

	public virtual void Update()
	{
		if(isOn)
		{
			// When the player is not investigating, the labels keep their last position and text.
			if(playerManager.IsInvestigating())
				HandlePointOfInterests(Time.deltaTime);
		}
	}
	
	public virtual void HandlePointOfInterests(float deltaTime)
	{
		foreach(IconPOI icon in iconPOIs)
		{
			// The angle from straight ahead is compared with the camera's full fieldOfView value.
			// For example, with a FOV of 60, points up to 60° off-centre count as in view.
			float angle=Vector3.Angle((icon.poiTransform.position - this._transform.position),this._transform.forward);
			if(angle < playerGameCamera.fieldOfView)
			{
				icon.textMesh.enabled=true;
				// Viewport coordinates run from 0 to 1, so setting both anchors to them places the
				// label at that fraction of its parent.
				Vector2 pos=(Vector2)(playerGameCamera.WorldToViewportPoint(icon.poiTransform.position));
				icon.rectTransform.anchorMin=pos;
				icon.rectTransform.anchorMax=pos;
			}
			else
			{
				icon.textMesh.enabled=false;
			}
		}
		// This refreshes roughly once per second, and right away after TurnOff resets the counter
		// to -1.
		if(poiCounter > 1 || poiCounter < 0)
		{
			poiCounter=0;
			foreach(IconPOI icon in iconPOIs)
			{
				StringBuilder str=new StringBuilder();
				str.Append(icon.pointOfInterest.Desc);
				str.Append("\n<size=75%>");
				float dist=Vector3.Distance(_transform.position, icon.pointOfInterest.GetPosition());
				// For example, 123.456 becomes "123.5m".
				str.Append(dist.ToString("f1"));
				str.Append("m</size>");
				icon.textMesh.text=str.ToString();
				float alpha=GetPointOfInterestColorAlpha(dist);
				Color col=icon.textMesh.color;
				col.a=alpha;
				icon.textMesh.color=col;
			}
		}
		poiCounter=poiCounter+deltaTime;
	}
	
	/// <summary>
	/// Fades labels in 100 m bands. For example, 250 gives 0.7, exactly 100 gives 1.0, and 501
	/// gives 0.15.
	/// </summary>
	public virtual float GetPointOfInterestColorAlpha(float dist)
	{
		float alpha=1.0f;
		if(dist > 500)
			alpha=0.15f;
		else if(dist > 400)
			alpha=0.2f;
		else if(dist > 300)
			alpha=0.5f;
		else if(dist > 200)
			alpha=0.7f;
		else if(dist > 100)
			alpha=0.9f;
		return alpha;
	}

	public virtual IEnumerator TurnOn()
	{
		isOn=true;
		projectionAudio.clip=EnableSoundFX;
		projectionAudio.Play();
		foreach(IconPOI ip in iconPOIs)
		{
			// Every label is shown here, but the next investigating Update hides any that are out
			// of view.
			ip.textMesh.enabled=true;
		}
		yield return null;
	}
	
	public virtual IEnumerator TurnOff()
	{
		isOn=false;
		projectionAudio.clip=EnableSoundFX;
		projectionAudio.Play();
		foreach(IconPOI ip in iconPOIs)
		{
			ip.textMesh.enabled=false;
		}
		// Resetting to -1 makes the text refresh immediately the next time the projection is on.
		poiCounter=-1;
		yield return null;
	}

	public virtual void Main()
	{
	}
}
