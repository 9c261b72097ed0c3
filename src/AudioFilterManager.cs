/*
 * Keeps low-pass audio filtering in step with where the player is and whether their helmet is
 * closed. On each scene load other than Death, ExitGame and EscapeLoadGame, it fetches the culling
 * areas and door handlers again and runs a full pass half a second later. The full pass sets
 * filters for whole layers first, then refines them for the player's culling area and that area's
 * door handler. The other public overloads adjust single areas, doors or cullees.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class AudioFilterManager : MonoBehaviour {
	
	Transform _transform;
	CullingManager cullingManager;
	CullingArea[] cullingAreas;
	CullingDoorHandler[] cullingDoorHandlers;	
	Transform player;
	PlayerHelmet playerHelmet;	
	AudioManager audioManager;
	PlayerAttributesFeedback playerAttributesFeedback;	

	/// <summary>
	/// Set only by the door-handler overload and never cleared here, so once set it replaces the
	/// looked-up handler in every later full pass.
	/// </summary>
	CullingDoorHandler activeCullingDoorHandler;

	public virtual void Awake (){
		_transform=transform;			
		// The handler removes this subscription itself, but only on the three exit-type scenes.
		SceneManager.sceneLoaded += OnSceneLoaded;	
	}

	public virtual void OnSceneLoaded(Scene loadedScene,LoadSceneMode mode){
		if(loadedScene.name=="Death" || loadedScene.name=="ExitGame" || loadedScene.name=="EscapeLoadGame"){			
			SceneManager.sceneLoaded -= OnSceneLoaded;			
		}
		// This is the opposite of the test above, so exit-type scenes get neither a reload nor a
		// filtering pass.
		if(loadedScene.name!="Death" && loadedScene.name!="ExitGame" && loadedScene.name!="EscapeLoadGame"){		
			LoadCullingAreas();
			StartCoroutine(WaitSetAudioFilter());
		}				
	}

	public virtual IEnumerator WaitSetAudioFilter(){
		yield return new WaitForSeconds(0.5f);
		HandleAudioFiltering();
	}	

	public virtual void LoadCullingAreas(){
		GameObject go=GameObject.Find("CullingManager");
		if(go){			
			cullingManager=(CullingManager)go.GetComponent(typeof(CullingManager));
			// When no CullingManager object exists, cullingAreas keeps its previous value.
			cullingAreas=cullingManager.GetSortedCullingAreas();				
		}
		audioManager=AudioManager.GetInstance();	
		cullingDoorHandlers=(CullingDoorHandler[])FindObjectsOfType(typeof(CullingDoorHandler)) as CullingDoorHandler[];
	}

	public virtual void Start () {			
		LoadCullingAreas();	
		Initialize();
	}

	public virtual void Initialize (){
		// Player references are looked up once and then cached. The Introduction scene skips the
		// lookup, and a missing Player tag leaves playerHelmet and playerAttributesFeedback null.
		if(SceneManager.GetActiveScene().name!="Introduction" && !player){
			GameObject go=GameObject.FindWithTag("Player");
			if(go){			
				player=(Transform)go.GetComponent(typeof(Transform));								
				PlayerManager pm=(PlayerManager)player.GetComponent(typeof(PlayerManager));				
				playerHelmet=pm.GetPlayerHelmet();					
				playerAttributesFeedback=pm.GetPlayerAttributesFeedback();					
			}		
		}
	}

	/// <summary>
	/// Returns the first area whose bounds hold the player, in the order GetSortedCullingAreas
	/// gave, so that order decides overlaps; returns null when no area matches.
	/// </summary>
	public virtual CullingArea GetCurrentCullingArea(){
		for(int n=0;n<cullingAreas.Length;n++){
			CullingArea ca=cullingAreas[n];
			if(ca.IsInBounds(player.position)){
				return ca;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the first handler that lists the area among its inclusive indoor areas, or null if
	/// none does.
	/// </summary>
	public virtual CullingDoorHandler GetCurrentCullingDoorHandler(CullingArea ca){	
		for(int n=0;n<cullingDoorHandlers.Length;n++){
			CullingDoorHandler CuDH=cullingDoorHandlers[n];
			if(CuDH.InclusiveIndoorCullingAreas!=null){
				foreach(CullingArea InIC in CuDH.InclusiveIndoorCullingAreas){
					if(InIC==ca){
						return CuDH;
					}
				}
			}				
		}
		return null;
	}

	public virtual void HandleAudioFiltering(CullingDoorHandler cdh){		
		activeCullingDoorHandler=cdh;		
		HandleAudioFiltering();		
	}

	/// <summary>
	/// Only the door's inclusive areas are touched, each through the rules in
	/// HandleUnfilterAudioSources.
	/// </summary>
	public virtual void HandleAudioFiltering(StandardDoor standardDoor){						
		if(standardDoor.InclusiveCullingAreas!=null){
			foreach(CullingArea ca in standardDoor.InclusiveCullingAreas){
				List<AudioSource> audioSources=ca.GetAudioSources();						
				HandleUnfilterAudioSources(audioSources);										
			}		
		}
	}

	/// <summary>
	/// Unfiltering runs before filtering, and null entries in either array are skipped.
	/// </summary>
	public virtual void HandleAudioFiltering(CullingArea[] unfilterCullingAreas,CullingArea[] filterCullingAreas){	
		foreach(CullingArea ca in unfilterCullingAreas){
			if(ca!=null){
				List<AudioSource> audioSources=ca.GetAudioSources();						
				HandleUnfilterAudioSources(audioSources);				
			}
		}							
		foreach(CullingArea ca in filterCullingAreas){
			if(ca!=null){
				List<AudioSource> audioSources=ca.GetAudioSources();						
				audioManager.FilterAudioSources(audioSources);				
			}
		}							
	}

	public virtual void UpdateAudioFiltering(Cullee cul){
		List<AudioSource> audioSources=cul.GetAudioSources();						
		HandleUnfilterAudioSources(audioSources);				
	}	

	/// <summary>
	/// Anxiety outranks the helmet: an anxious player hears these sources filtered even with the
	/// helmet open. Otherwise a closed helmet applies the helmet filter and an open helmet removes
	/// filtering.
	/// </summary>
	public virtual void HandleUnfilterAudioSources(List<AudioSource> audioSources){
		if(!playerAttributesFeedback)Initialize();		
		if(playerAttributesFeedback.GetPlayerAttributesFeedbackState()==PlayerAttributesFeedbackState.Anxious){
			audioManager.FilterAudioSources(audioSources);
		}
		else{
			if(playerHelmet.HasHelmet() && playerHelmet.IsClosed())audioManager.HelmetFilterAudioSources(audioSources);
			else audioManager.UnfilterAudioSources(audioSources);				
		}
	}

	private void HandleAudioSources(bool isHelmetClosed,bool isIndoorLevel,bool isPlayerIndoors){				
		if(!playerAttributesFeedback)Initialize();		
		// Base pass over whole layers: an indoor level clears all three. An outdoor level with the
		// player indoors muffles Default and Ambient and lets the helmet decide Player. Outdoors
		// everything is cleared.
		if(isIndoorLevel){			
			audioManager.Unfilter(LowPassFilterLayer.Default);
			audioManager.Unfilter(LowPassFilterLayer.Ambient);
			audioManager.Unfilter(LowPassFilterLayer.Player);										
		}
		else if(isPlayerIndoors){						
			audioManager.Filter(LowPassFilterLayer.Default);
			audioManager.Filter(LowPassFilterLayer.Ambient);
			if(isHelmetClosed)audioManager.HelmetFilter(LowPassFilterLayer.Player);
			else audioManager.Unfilter(LowPassFilterLayer.Player);
		}
		else{			
			audioManager.Unfilter(LowPassFilterLayer.Default);	
			audioManager.Unfilter(LowPassFilterLayer.Ambient);
			audioManager.Unfilter(LowPassFilterLayer.Player);	
		}
		PlayerAttributesFeedbackState pafState=playerAttributesFeedback.GetPlayerAttributesFeedbackState();		
		// The Helmet layer depends on anxiety alone, not on the helmet's state.
		if(pafState==PlayerAttributesFeedbackState.Anxious){									
			audioManager.Filter(LowPassFilterLayer.Helmet);
		}
		else{
			audioManager.Unfilter(LowPassFilterLayer.Helmet);
		}
		CullingArea ca=GetCurrentCullingArea();		
		if(ca){						
			CullingDoorHandler CuDH=GetCurrentCullingDoorHandler(ca);
			if(activeCullingDoorHandler)CuDH=activeCullingDoorHandler;			
			CullingArea iPCA=null;
			CullingArea ePCA=null;						
			List<AudioSource> iAS=null;
			List<AudioSource> eAS=null;
			// The side of the door the player is on picks the source list. With the door closed,
			// only the player's own side is set, or the whole layers if the player is in neither
			// side area. With it open, the opposite side's list is set together with all three
			// layers; for example, open door, player inclusive, helmet open unfilters the
			// exclusive sources and the layers.
			if(CuDH){			
				iPCA=CuDH.GetInclusivePlayerCullingArea();												
				ePCA=CuDH.GetExclusivePlayerCullingArea();												
				iAS=CuDH.GetInclusiveAudioSources();
				eAS=CuDH.GetExclusiveAudioSources();							
				if(CuDH.GetDoorState()==DoorState.Closed){					
					if(iPCA){										
						if(isHelmetClosed)audioManager.HelmetFilterAudioSources(iAS);							
						else audioManager.UnfilterAudioSources(iAS);
					}
					else if(ePCA){							
						if(isHelmetClosed)audioManager.HelmetFilterAudioSources(eAS);
						else audioManager.UnfilterAudioSources(eAS);
					}
					else{												
						if(isHelmetClosed){														
							audioManager.HelmetFilter(LowPassFilterLayer.Default);
							audioManager.HelmetFilter(LowPassFilterLayer.Ambient);
							audioManager.HelmetFilter(LowPassFilterLayer.Player);
						}
						else {
							audioManager.Unfilter(LowPassFilterLayer.Default);
							audioManager.Unfilter(LowPassFilterLayer.Ambient);
							audioManager.Unfilter(LowPassFilterLayer.Player);
						}
					}
				}
				else{                 					
					if(iPCA){						
						if(isHelmetClosed){							
							audioManager.HelmetFilterAudioSources(eAS);
							audioManager.HelmetFilter(LowPassFilterLayer.Default);
							audioManager.HelmetFilter(LowPassFilterLayer.Ambient);
							audioManager.HelmetFilter(LowPassFilterLayer.Player);
						}
						else {
							audioManager.UnfilterAudioSources(eAS);      								
							audioManager.Unfilter(LowPassFilterLayer.Default);
							audioManager.Unfilter(LowPassFilterLayer.Ambient);
							audioManager.Unfilter(LowPassFilterLayer.Player);
						}
					}
					else if(ePCA){												
						if(isHelmetClosed){							
							audioManager.HelmetFilterAudioSources(iAS);							
							audioManager.HelmetFilter(LowPassFilterLayer.Default);
							audioManager.HelmetFilter(LowPassFilterLayer.Ambient);
							audioManager.HelmetFilter(LowPassFilterLayer.Player);
						}
						else {
							audioManager.UnfilterAudioSources(iAS);                  							
							audioManager.Unfilter(LowPassFilterLayer.Default);
							audioManager.Unfilter(LowPassFilterLayer.Ambient);
							audioManager.Unfilter(LowPassFilterLayer.Player);
						}
					}
					else {						
						if(isHelmetClosed){							
							audioManager.HelmetFilter(LowPassFilterLayer.Default);
							audioManager.HelmetFilter(LowPassFilterLayer.Ambient);
							audioManager.HelmetFilter(LowPassFilterLayer.Player);
						}
						else{							
							audioManager.Unfilter(LowPassFilterLayer.Default);
							audioManager.Unfilter(LowPassFilterLayer.Ambient);
							audioManager.Unfilter(LowPassFilterLayer.Player);
						}
					}
				}	
			}
			else{									
				// Without a door handler, a closed helmet changes layers only for outdoor areas
				// and leaves indoor areas to the base pass. An open helmet in an indoor area
				// clears only that area's own sources.
				if(isHelmetClosed){					
					if(!ca.Indoors){											
						audioManager.HelmetFilter(LowPassFilterLayer.Default);
						audioManager.HelmetFilter(LowPassFilterLayer.Ambient);
						audioManager.HelmetFilter(LowPassFilterLayer.Player);							
					}	
				}
				else{
					if(ca.Indoors){
						iAS=ca.GetAudioSources();
						audioManager.UnfilterAudioSources(iAS);
					}
					else{
						audioManager.Unfilter(LowPassFilterLayer.Default);
						audioManager.Unfilter(LowPassFilterLayer.Ambient);
						audioManager.Unfilter(LowPassFilterLayer.Player);	
					}
				}
			}			
		}
		else{								
			// Outside every culling area the layers simply follow the helmet.
			if(isHelmetClosed){
				audioManager.HelmetFilter(LowPassFilterLayer.Default);
				audioManager.HelmetFilter(LowPassFilterLayer.Ambient);
				audioManager.HelmetFilter(LowPassFilterLayer.Player);			
			}	
			else{
				audioManager.Unfilter(LowPassFilterLayer.Default);
				audioManager.Unfilter(LowPassFilterLayer.Ambient);
				audioManager.Unfilter(LowPassFilterLayer.Player);	
			}
		}	
	}	

	/// <summary>
	/// Does nothing until a helmet is found. Indoor-level detection is forced and run with 0 before
	/// its flag is read.
	/// </summary>
	public virtual void HandleAudioFiltering(){			
		Initialize();			
		if(playerHelmet){
			playerHelmet.ForceIndoorLevelDetection();		
			playerHelmet.HandleIndoorLevelDetection(0.0f);
			bool 
				ishc=playerHelmet.HasHelmet();
			// A closed helmet counts only if the player has a helmet.
			if(ishc)ishc=playerHelmet.IsClosed();
			bool 
				isHelmetClosed=ishc;			
			bool 
				isIndoorLevel=playerHelmet.IsInIndoorLevel();	
			bool 
				isPlayerIndoors=playerAttributesFeedback.IsReallyIndoors();
			HandleAudioSources(isHelmetClosed,isIndoorLevel,isPlayerIndoors);
		}
	}	
}
