/*
 * Turns a terminal menu entry's text into a parsed item and rewrites that text on demand. The same
 * file holds the small JSON listener, the news record and the video callback that serve
 * ComputerInterface. CIMenuItem splits its description on spaces once, and each word that contains
 * a TokenCIMenuItem name becomes a TokenValue, together with any comma-separated values in
 * parentheses. ReplaceToken and ReplaceTokens always rebuild from those original words, so
 * repeated calls overwrite rather than stack, and GetDescription returns the rebuilt text once it
 * is non-empty.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using Io;

[Serializable]
public class TokenValue
{
	public TokenCIMenuItem menuItem;
	/// <summary>
	/// Holds the comma-separated text between the word's first "(" and first ")", so "(2,9)" gives
	/// ["2","9"]; stays null when the word has no "(".
	/// </summary>
	public string[] values;
}
[Serializable]
public class CIMenuItem
{
    [NonSerialized]
    private static List<TokenValue> tmpTokens = new List<TokenValue>();
	public string AssociatedAudioFilename;
	public bool IsLogAudio;
	private string name;
	private string originalDescription;
	private string tokenDescription;
	private TokenValue[] tokenValues;
	/// <summary>
	/// The description words split on single spaces, kept so token replacement can always start
	/// again from the original text.
	/// </summary>
	private string[] splitDescription;
	private bool hasParenthesesValues;
	private string instructions;
	private string openParentheses = "(";
	private string closedParentheses = ")";
	public CIMenuItem(string n, string d){
		name = n;
		originalDescription = d;
		splitDescription = originalDescription.Split(' ');
        tmpTokens.Clear();
		foreach(string s in splitDescription)
		{
			TokenValue tv = ParseTokenValue(s);
			if(tv != null)
                tmpTokens.Add(tv);
		}
		// Each word yields at most one TokenValue, so index i in GetToken and GetTokenValue means
		// the i-th word that carries a token, not the i-th word.
		tokenValues = tmpTokens.ToArray();
		// Builds the default footer shown under the description: two blank lines, the Action1
		// input label, then " Exit to Menu".
		StringBuilder sb = new StringBuilder ();
		sb.Append ("\n\n");
		sb.Append (InputHandler.GetInputTypeDescription (InputType.Action1));
		sb.Append (" Exit to Menu");
		instructions = sb.ToString();
	}
	public virtual void ResetInstructions(){
		// ComputerInterface calls this on the settings tablet, so that item shows no footer.
		instructions = string.Empty;
	}
	private TokenValue ParseTokenValue(string s){
		// The first enum name, in Enum.GetValues order, that occurs anywhere in the word wins;
		// matching is by substring, so "xAUDIOx" still counts as AUDIO.
		foreach(TokenCIMenuItem token in System.Enum.GetValues(typeof(TokenCIMenuItem))){
			string tName = token.ToString();
			if(s.Contains(tName)){
				TokenValue tokenValue = new TokenValue();
				tokenValue.menuItem = token;
				// The parentheses are read from the first "(" to the first ")":
				// "REBOOT_CODE(1|2,3)" gives values ["1|2","3"]. A "(" without a later ")" makes
				// the length negative, and Substring throws.
				if(s.Contains(openParentheses)){
					int start = s.IndexOf(openParentheses)+1;
					int end = s.IndexOf(closedParentheses);
					hasParenthesesValues = true;
					string parsedString = s.Substring(start,end-start);
					tokenValue.values = parsedString.Substring(0,parsedString.Length).Split(',');
				}
				return tokenValue;
			}
		}
		return null;
	}
	/// <summary>
	/// Takes the same slice as token parsing but returns the raw text: "Logs
	/// UNLOCK_PLAYER_DATA_KEY(key)" gives "key"; returns null when there is no "(".
	/// </summary>
	public virtual string ParseParenthesesValue(string s){
		if(s.Contains(openParentheses)){
			int start = s.IndexOf(openParentheses)+1;
			int end = s.IndexOf(closedParentheses);
			return s.Substring(start,end-start);
		}
		return null;
	}
	public virtual void SetInstructions(string i){
		instructions = i;
	}
	public virtual string GetInstructions(){
		return instructions;
	}
	public virtual bool HasAudio(){
		// True if any token is NARRATIVE_GEO_TAGS or AUDIO; ComputerInterface uses this to pick
		// audio-style navigation and drawing.
		foreach(TokenValue tv in tokenValues){
			if(tv.menuItem == TokenCIMenuItem.NARRATIVE_GEO_TAGS)
				return true;
			if(tv.menuItem == TokenCIMenuItem.AUDIO)
				return true;
		}
		return false;
	}
	public virtual bool IsGameSetting(string s){
		foreach(TokenValue tv in tokenValues){
			// Compares the token's enum name as text, as in IsGameSetting("SETTINGS_SHADOWS"), so
			// a misspelt string just returns false.
			if(tv.menuItem.ToString() == s)
				return true;
		}
		return false;
	}
	public virtual string[] GetTokenValue(int index){
		// The index counts only token-bearing words and is not bounds-checked, so callers check
		// HasTokens first.
		return tokenValues[index].values;
	}
	public virtual TokenCIMenuItem GetToken(int index){
		return tokenValues[index].menuItem;
	}
	public virtual bool HasTokens(){
		if(tokenValues != null && tokenValues.Length > 0){
			return true;
		}
		return false;
	}
	public virtual TokenValue[] GetTokenValues(){
		return tokenValues;
	}
	public virtual string GetName(){
		return name;
	}
	public virtual void SetName(string n){
		name = n;
	}
	public virtual bool HasNews(){
		foreach(TokenValue tv in tokenValues){
			if(tv.menuItem == TokenCIMenuItem.SEBASTIAN_NEWS
			   ||tv.menuItem == TokenCIMenuItem.GEMMA_NEWS
			   ||tv.menuItem == TokenCIMenuItem.NASR_NEWS
			   ||tv.menuItem == TokenCIMenuItem.EDNA_NEWS)
				return true;
		}
		return false;
	}
	public virtual string GetOriginalDescription(){
		return originalDescription;
	}
	public virtual string GetDescription(){
		// After any replacement the rebuilt text is non-empty whenever the description has words,
		// because each word is followed by a space, so this then returns the rebuilt text.
		if(string.IsNullOrEmpty(tokenDescription)) 
			return originalDescription;
		return tokenDescription;
	}
	public virtual void SetDescription(string desc){
		tokenDescription = desc;
	}
	/// <summary>
	/// Replaces the token name in each token-bearing word with the next entry of val, in order, and
	/// drops the word's parenthesised part. Example: the words "Play","AUDIO","AUDIO" with val
	/// ["A","B"] give "Play A B ". val needs at least one entry per token word.
	/// </summary>
	public virtual void ReplaceTokens(string[] val){
		StringBuilder sb = new StringBuilder();
		int valueSelect = 0;
		foreach(string d in splitDescription){
			string tmp = d;
			bool wasReplaced = false;
			foreach(TokenCIMenuItem menuTokenName in System.Enum.GetValues(typeof(TokenCIMenuItem))){
				if(d.IndexOf(menuTokenName.ToString())>=0){
					if(d.Contains(openParentheses)){
						string p = d.Substring(0,d.IndexOf(openParentheses));
						string s =  d.Substring(d.IndexOf(closedParentheses)+1);
						tmp = (p+s).Replace(menuTokenName.ToString(), val[valueSelect]);
					} else {
						tmp = tmp.Replace(menuTokenName.ToString(),val[valueSelect]);
					}
					valueSelect++;
					wasReplaced = true;
					sb.Append(tmp);
					sb.Append(" ");
					break;
				}
			}
			if(!wasReplaced){
				sb.Append(tmp);
				sb.Append(" ");
			}
		}
		tokenDescription = sb.ToString();
	}
	/// <summary>
	/// Works like ReplaceTokens, but every token word gets the same val: "Power: TOTAL_POWER" with
	/// "42%" gives "Power: 42% ", trailing space included.
	/// </summary>
	public virtual void ReplaceToken(string val){
		StringBuilder sb = new StringBuilder();
		foreach(string d in splitDescription){
			string tmp = d;
			bool wasReplaced = false;
			foreach(TokenCIMenuItem menuTokenName in System.Enum.GetValues(typeof(TokenCIMenuItem))){
				if(d.IndexOf(menuTokenName.ToString())>=0){
					if(d.Contains(openParentheses)){
						string p = d.Substring(0,d.IndexOf(openParentheses));
						string s = d.Substring(d.IndexOf(closedParentheses)+1);
						tmp = (p+s).Replace(menuTokenName.ToString(), val);
					} else {
						tmp = tmp.Replace(menuTokenName.ToString(),val);
					}
					wasReplaced = true;
					sb.Append(tmp);
					sb.Append(" ");
					break;
				}
			}
			if(!wasReplaced){
				sb.Append(tmp);
				sb.Append(" ");
			}
		}
		tokenDescription = sb.ToString();
	}
}
#pragma warning disable 168
#pragma warning disable 219
[Serializable]
public class ComputerInterfaceJSON : JSONListener {
	public ComputerInterface computerInterface;
	private bool init;
	public ComputerInterfaceJSON (){}
	/// <summary>
	/// Routes by file: the options file goes to LoadFromJSON and marks the listener initialized,
	/// news goes to LoadFromJSONNews, playback subtitles go to LoadFromJSONPlaybackAudio, and other
	/// files are ignored.
	/// </summary>
	public virtual void  HandleLoadJSON (JSONFilename jsonFilename, SimpleJSON.JSONNode jsonNode){
		if(jsonFilename == JSONFilename.ComputerInterfaceOptions){
			computerInterface.LoadFromJSON (jsonNode);
			init = true;
		}
		else if(jsonFilename == JSONFilename.NewsDescriptions)
			computerInterface.LoadFromJSONNews (jsonNode);
		else if(jsonFilename == JSONFilename.PlaybackAudioSubtitles)
			computerInterface.LoadFromJSONPlaybackAudio (jsonNode);
	}
	public virtual void  Reset (){
		computerInterface.ResetJSON ();
	}
	public virtual bool  IsInitialized (){
		return init;
	}
	public virtual JSONFilename[] GetJSONFilenames (){
		return new JSONFilename[]{
			JSONFilename.ComputerInterfaceOptions,
			JSONFilename.NewsDescriptions
		};
	}
}
[Serializable]
public class NewsData {
	public string title;
	public string snippet;
	public string imageName;
	public NewsData(string t, string s, string i){
		title = t;
		snippet = s;
		// Cuts at the first dot, so "storm.png" becomes "storm", the form without extension that
		// Resources.Load takes; other extensions are kept.
		if (i.EndsWith (".png")) 
			i = i.Substring(0, i.IndexOf("."));
		imageName = i;
	}
}
#pragma warning disable 168
#pragma warning disable 219
[Serializable]
public class ComputerVideoPlaybackHandler : VideoPlaybackHandler {
	public ComputerInterface ci;
	public ComputerVideoPlaybackHandler (){}
	/// <summary>
	/// ResetToMainMenu does not redraw, so the refresh here is what puts the menu back on screen.
	/// </summary>
	public virtual void  HandleVideoEnd (){
		ci.ResetToMainMenu ();
		ci.RefreshScreen ();
	}
	public virtual void  HandleVideoStart (){}
}
