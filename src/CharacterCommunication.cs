/*
 * Sends one-time in-ear messages from a character through
 * ResourceManager.BroadcastFacilityMessage, using each clip's name as the message.
 * SendCommunication loops forever, checking player-data conditions only while the player wears a
 * closed helmet. A boolean in player data is set when each message fires, so each is sent at most
 * once while that data persists. A running count of sent messages is stored in player data, and
 * once it reaches seven a final sign-off message fires.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

[System.Serializable]
public class CharacterCommunication : MonoBehaviour
{
	/// <summary>
	/// Each clip is used only for its name; a clip left unassigned throws when its condition is
	/// met.
	/// </summary>
	public AudioClip EN121PassOut;
	public AudioClip EN121MinedRocks;
	public AudioClip EN121JustTakeIt;
	public AudioClip EN121Cave;
	public AudioClip EN121Biomag;
	public AudioClip EN121NoticesLucie;
	public AudioClip EN121MaxElevation;
	public AudioClip EN121LightsFlicker;
	public AudioClip EN121EnteredLaboratory;
	public AudioClip EN121MessedUp;
	public AudioClip EN121WontHearFromMe;
	
	private Transform _transform;

	private PlayerHelmet playerHelmet;
	private GameDataManager gameDataManager;
	
	public virtual void Awake ()
	{
		_transform = transform;
		gameDataManager = GameDataManager.GetInstance();
		playerHelmet = (PlayerHelmet)GameObject.FindWithTag("Player").GetComponent(typeof(PlayerHelmet));
	}

	// Use this for initialization
	public virtual void Start ()
	{	
	}
	
	public virtual IEnumerator SendCommunication()
	{
		// Counts every iteration, helmet or not, and gates the timed messages; it restarts at zero
		// each time the coroutine starts.
		int loopCounter = 0;
		List<string> uniqueLevels = new List<string>();
		
		for(;;)
		{
			// Reloaded each iteration, so the count resumes from the stored value.
			int eventCounter = gameDataManager.GetPlayerData("en121_message_count", 0);

			// With the helmet missing or open, no message is checked and the iteration lasts only
			// the one-second wait at the end.
			if(playerHelmet.HasHelmet() && !playerHelmet.IsOpen())
			{
	    		// With the helmet on and closed, an iteration takes about six seconds: this wait
	    		// plus the one at the end.
	    		yield return new WaitForSeconds(5.0f);
	    		
	    		if(!gameDataManager.GetPlayerData("en121_mentioned_pass_out", false))
				{
	    			if(gameDataManager.GetPlayerData("passed_out_count", 0) > 1)
		    		{	
						ResourceManager.BroadcastFacilityMessage(new FacilityBroadcastMessage(EN121PassOut.name, FacilityBroadcastMessageType.InEar));
						gameDataManager.SetPlayerData("en121_mentioned_pass_out", true);		    				
						eventCounter++;
		    		}
				}	    			
	    		
	    		if(gameDataManager.GetPlayerData("mined_rocks_count", 0) > 1 && !gameDataManager.GetPlayerData("en121_mentioned_mined_rocks", false))
	    		{
					ResourceManager.BroadcastFacilityMessage(new FacilityBroadcastMessage(EN121MinedRocks.name, FacilityBroadcastMessageType.InEar));
					gameDataManager.SetPlayerData("en121_mentioned_mined_rocks", true);
					eventCounter++;
				}
	    		
	    		// loopCounter > 10 holds from the twelfth iteration on, so the real delay depends
	    		// on how many iterations had the helmet closed.
	    		if(!gameDataManager.GetPlayerData("en121_just_take_it", false) && loopCounter > 10)
	    		{
	    			ResourceManager.BroadcastFacilityMessage(new FacilityBroadcastMessage(EN121JustTakeIt.name, FacilityBroadcastMessageType.InEar));
					gameDataManager.SetPlayerData("en121_just_take_it", true);
					eventCounter++;
				}
	    		
	    		// The current list is passed as the default, so the last list read is kept if the
	    		// key is absent.
	    		uniqueLevels = gameDataManager.GetPlayerData("unique_levels", uniqueLevels);
	    		if(uniqueLevels.Contains("CaveMain") || uniqueLevels.Contains("CaveSmall"))
	    		{
	    			if(!gameDataManager.GetPlayerData("en121_cave", false))
		    		{
						ResourceManager.BroadcastFacilityMessage(new FacilityBroadcastMessage(EN121Cave.name, FacilityBroadcastMessageType.InEar));
						gameDataManager.SetPlayerData("en121_cave", true);
						eventCounter++;
		    		}
				}
	    		
	    		if(!gameDataManager.GetPlayerData("en121_biomag_arm", false) && gameDataManager.GetPlayerData("attached_biomag_arm", 0) > 0)
	    		{
					ResourceManager.BroadcastFacilityMessage(new FacilityBroadcastMessage(EN121Biomag.name, FacilityBroadcastMessageType.InEar));
					gameDataManager.SetPlayerData("en121_biomag_arm", true);
					eventCounter++;
				}
	    		
	    		if(!gameDataManager.GetPlayerData("en121_noticed_lucie", false) && gameDataManager.GetPlayerData("noticed_lucie", 0) > 0)
	    		{
					ResourceManager.BroadcastFacilityMessage(new FacilityBroadcastMessage(EN121NoticesLucie.name, FacilityBroadcastMessageType.InEar));
					gameDataManager.SetPlayerData("en121_noticed_lucie", true);
					eventCounter++;
				}
	    		
	    		if(!gameDataManager.GetPlayerData("en121_max_elevation", false) && gameDataManager.GetPlayerData("reached_max_elevation", false))
	    		{
					ResourceManager.BroadcastFacilityMessage(new FacilityBroadcastMessage(EN121MaxElevation.name, FacilityBroadcastMessageType.InEar));
					gameDataManager.SetPlayerData("en121_max_elevation", true);
					eventCounter++;
				}
	    		
	    		if(!gameDataManager.GetPlayerData("en121_flicker_lights", false))
	    		{
	    			// Fires only in Storage2, and only when the stored flicker_lights_last_level
	    			// also names Storage2; the default None never matches.
	    			if(SceneManager.GetActiveScene().name == "Storage2" && gameDataManager.GetPlayerData("flicker_lights_last_level", "None") == "Storage2")
		    		{
						ResourceManager.BroadcastFacilityMessage(new FacilityBroadcastMessage(EN121LightsFlicker.name, FacilityBroadcastMessageType.InEar));
						gameDataManager.SetPlayerData("en121_flicker_lights", true);
						eventCounter++;
					}
				}
	    		
	    		if(!gameDataManager.GetPlayerData("en121_entered_laboratory", false))
	    		{
		    		if(SceneManager.GetActiveScene().name == "Lab1")	
		    		{
						ResourceManager.BroadcastFacilityMessage(new FacilityBroadcastMessage(EN121EnteredLaboratory.name, FacilityBroadcastMessageType.InEar));
						gameDataManager.SetPlayerData("en121_entered_laboratory", true);
						eventCounter++;
					}
				}
	    		
	    		if(!gameDataManager.GetPlayerData("en121_messed_up", false) && loopCounter > 20)
	    		{
	    			ResourceManager.BroadcastFacilityMessage(new FacilityBroadcastMessage(EN121MessedUp.name, FacilityBroadcastMessageType.InEar));
					gameDataManager.SetPlayerData("en121_messed_up", true);
					eventCounter++;
				}
	    		
	    		// This is checked after the other messages in the same pass, so a count that
	    		// reaches seven fires at once: a stored 6 plus one new message gives 7, this
	    		// message fires, and 8 is saved.
	    		if(!gameDataManager.GetPlayerData("en121_wont_hear_from_me", false) && eventCounter >= 7)
	    		{
	    			ResourceManager.BroadcastFacilityMessage(new FacilityBroadcastMessage(EN121WontHearFromMe.name, FacilityBroadcastMessageType.InEar));
					gameDataManager.SetPlayerData("en121_wont_hear_from_me", true);
					eventCounter++;
				}
	    		
	    		// Written on every closed-helmet iteration, even when nothing fired.
	    		gameDataManager.SetPlayerData("en121_message_count", eventCounter);
			}
			
			loopCounter++;
			yield return new WaitForSeconds(1.0f);	
		}
	}
	
	public virtual void Main ()
	{
	

	} 
}
