/*
 * Keeps the object descriptions loaded from JSON, keyed by lowercased prefab name, and turns them
 * into rich-text title and page text for whatever object the player examines. LoadFromJSON fills
 * the dictionary and updates the total and synced counts in player data. GetDatagraphData looks up
 * a transform's base name, builds the list of description pages, and formats the page chosen by
 * the shared index field. IncrementIndex and DecrementIndex move that index, and GetDatagraphData
 * wraps it. getNextCaptureIndex keeps a separate capture counter in player data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class Datagraph
{
    /// <summary>
    /// Capture indexes cycle through 1 to 6; reaching this value wraps back to 1.
    /// </summary>
    private int maxIndexes = (int)7;
    private PlayerDatagraph playerDatagraph;
    private PlayerManager playerManager;
    private LayerMask clueLayerMask;
    private LayerMask blockDatagraphLayerMask;
    private string basename = "datagraph-";
    private string extension = ".png";
    private float datagraphDistance = (float)5.5f;
    private float datagraphRaySize = (float)0.3f;
    private GameDataManager gameDataManager;
    private PlayerHelmet playerHelmet;
    private Dictionary<string, DatagraphObject> datagraphObjects = new Dictionary<string, DatagraphObject>();
    private Transform hitTransform;
    private InventoryItem hitInventoryItem;
    private DatagraphPage hitDatagraphPage;
    private Transform playerTransform;
    private CullingManager cullingManager;
    private int syncedDatagraphCount;
    /// <summary>
    /// Current description page; it may go out of range through IncrementIndex or DecrementIndex
    /// until GetDatagraphData wraps it.
    /// </summary>
    private int index;
    private Vector3 lookPos;
    private Quaternion rotation;
    public Datagraph(PlayerDatagraph playerDatagraph, LayerMask layerMask, LayerMask blockDatagraphLayerMask)
    {
        this.playerDatagraph = playerDatagraph;
        this.playerManager = playerDatagraph.GetPlayerManager();
        this.playerHelmet = playerDatagraph.GetPlayerHelmet();
        this.clueLayerMask = layerMask;
        this.blockDatagraphLayerMask = blockDatagraphLayerMask;
        this.playerTransform = playerManager.GetCameraTransform();
        // Requires a scene object named CullingManager; SetCullingManager can replace the
        // reference later.
        this.cullingManager = (CullingManager)((GameObject)GameObject.Find("CullingManager")).GetComponent(typeof(CullingManager));
        gameDataManager = GameDataManager.GetInstance();
    }

    public virtual DatagraphObject GetDatagraphObject(string name)
    {
        // Throws KeyNotFoundException for an unknown name; HasDatagraphObject checks first.
        return datagraphObjects[name];
    }

    public virtual bool HasDatagraphObject(string name)
    {
        return datagraphObjects.ContainsKey(name);
    }

    public virtual void LoadFromJSON(SimpleJSON.JSONNode jsonNode)
    {
        SimpleJSON.JSONNode jsonArray = jsonNode;
        IEnumerator enumerator = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(jsonArray);
        
        while (enumerator.MoveNext())
        {
            // Each JSON entry is a key and an array: element 0 is the display name, 2 the value
            // and 3 the list of description strings.
            KeyValuePair<string, SimpleJSON.JSONNode> keyArray = (KeyValuePair<string, SimpleJSON.JSONNode>)enumerator.Current;
            DatagraphObject dataGraphObj = new DatagraphObject();
            // Lowercased to match GetBaseName(name, true) in GetDatagraphData.
            string key = keyArray.Key.ToLower();
            dataGraphObj.prefabName = key;
            SimpleJSON.JSONNode jsonObj = keyArray.Value;
            dataGraphObj.name = (string) jsonObj[0];
            dataGraphObj.value = (float) jsonObj[2].AsFloat;
            List<string> desc = new List<string>();
            IEnumerator descEnum = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(jsonObj[3].AsArray);
            while (descEnum.MoveNext()) {
                object objNode = descEnum.Current;
                if (!(objNode is SimpleJSON.JSONNode)) 
                    objNode = Boo.Lang.Runtime.RuntimeServices.Coerce(objNode, typeof(SimpleJSON.JSONNode));
                SimpleJSON.JSONNode descNode = (SimpleJSON.JSONNode)objNode;
                string descVal = descNode.Value;
                desc.Add(descVal);
            }
                
            dataGraphObj.descriptions = desc.ToArray();
            // Dictionary.Add throws on a repeated key, so loading the same names a second time
            // needs ResetJSON first.
            datagraphObjects.Add(dataGraphObj.prefabName, dataGraphObj);
        }
        // Counts all top-level entries in the node; the synced count keeps its current value when
        // none is stored.
        gameDataManager.SetPlayerData("total_datagraph_count", jsonArray.Count);
        syncedDatagraphCount = gameDataManager.GetPlayerData("synced_datagraph_count", syncedDatagraphCount);
    }

    public virtual void SetCullingManager(CullingManager cm)
    {
        cullingManager = cm;
    }

    // Increment Capture Index based on the max Index allowed
    public virtual int getNextCaptureIndex()
    {
        // Example: stored 0 becomes 1; stored 6 becomes 7, which wraps to 1; a negative stored
        // value is written back unchanged.
        int currIndex = gameDataManager.GetPlayerData(basename + "capture-index", 0);
        if (currIndex >= 0)
        {
            currIndex++;
        }
        if (currIndex >= maxIndexes) //7
        {
            currIndex = (int)1;
        }
        gameDataManager.SetPlayerData(basename + "capture-index", currIndex);
        return currIndex;
    }

    public virtual void ResetIndex()
    {
        this.index = 0;
    }

    public virtual void IncrementIndex()
    {
        this.index++;
    }

    public virtual void DecrementIndex()
    {
        this.index--;
    }

    public virtual int GetIndex()
    {
        return index;
    }

    public virtual DatagraphData GetDatagraphData(Transform t, InventoryItem ii)
    {
        // Strips any parenthesised suffix and lowercases, so Crate (2) looks up crate.
        String objName = TransformUtil.GetBaseName(t.name, true);
        DatagraphData datagraphData;
        if(datagraphObjects.ContainsKey(objName))
        {
            DatagraphObject dataGraphObj = datagraphObjects[objName];

            // Datagraph Object
            string name = dataGraphObj.name;

            List<string> additionDesc = new List<string>();
            StringBuilder descBuilder = new StringBuilder();
            // if an Inventory Item was hit, prefix its remaining description
            if (ii)
            {
                string objRemainingInfo = ii.GetRemainingDescription();
                if (!string.IsNullOrEmpty(objRemainingInfo)) {
                    descBuilder.Append("(");
                    descBuilder.Append(objRemainingInfo);
                    descBuilder.Append(") ");
                }
            }
            // Only page 0 carries the parenthesised inventory prefix; later pages are copied as
            // they are.
            for (int i = 0; i < dataGraphObj.descriptions.Length; i++) {
                if (i == 0) {
                    descBuilder.Append(dataGraphObj.descriptions[i]);
                    additionDesc.Add(descBuilder.ToString());
                } else
                    additionDesc.Add(dataGraphObj.descriptions[i]);
            }

            // Wraps and stores the shared index: with three pages, 3 becomes 0 and -1 becomes 2;
            // an empty list leaves 0, and getAdditionalInfo then returns null.
            if (index >= additionDesc.Count)
                index = 0;
            else if (index < 0)
                index = additionDesc.Count - 1;

            datagraphData = GetFormattedText(name, additionDesc, index);

        }
        else
        {
            datagraphData = new DatagraphData();
            // Unknown objects get a red question-mark title and a warning log.
            datagraphData.titleText = "<size=150%><sprite=\"Icon_Atlas\" name=\"datagraph\"></size>" + "<color=red><size=150%>???</size></color>";
            datagraphData.pageDescriptionText = "No datagraph data";
            DebugLogging.LogWarning("Datagraph: missing datagraph data for " + objName);
        }
        return datagraphData;
    }

    /// <summary>
    /// Climbs parents recursively and stops at the top, or at a child of an object tagged
    /// PropsCuller.
    /// </summary>
    public virtual Transform GetRootTransform(Transform t)
    {
        // stop at the culler if it exists
        if (t.parent && !t.parent.CompareTag("PropsCuller"))
            return GetRootTransform(t.parent);
        else
            return t;
    }

    public virtual void FaceTarget(Transform src, Transform target)
    {
        this.lookPos = target.position - src.position;
        // Zeroing Y keeps the rotation level, turning only about the vertical axis.
        this.lookPos.y = 0;  
        this.rotation = Quaternion.LookRotation(lookPos);
        // Moves a fraction of 5 times deltaTime toward the target on each call, so it must run
        // every frame to finish turning.
        src.rotation = Quaternion.Slerp(src.rotation,  rotation, Time.deltaTime * 5f);
    }

    public virtual DatagraphData GetFormattedText(string objectName, List<string> additionalInfo, int index) {
        DatagraphData dataGraph = new DatagraphData();
        if (!string.IsNullOrEmpty(objectName)) {
            // The title is the datagraph sprite at 150 percent followed by the trimmed name in
            // red; the page text is shown in gray.
            dataGraph.titleText = StringUtility.GetStringBuilder("<size=150%><sprite=\"Icon_Atlas\" name=\"datagraph\"></size>" + "<color=red><size=150%>", objectName.Trim(), "</size></color>").ToString();
            System.Text.StringBuilder textBuilder = StringUtility.GetStringBuilder("<color=#BABABA>", getAdditionalInfo(additionalInfo, index), "</color>"); 
            dataGraph.pageDescriptionText = textBuilder.ToString();
        } else {
            dataGraph.titleText = "<size=150%><sprite=\"Icon_Atlas\" name=\"datagraph\"></size>" + "<color=red><size=150%>Unknown Object</size></color>";
            dataGraph.pageDescriptionText = "No datagraph data found";
        }
        return dataGraph;
    }

    public virtual string getAdditionalInfo(List<string> additionalInfo, int index)
    {
        if (additionalInfo!=null && additionalInfo.Count > 0)
        {
            // index must already be in range, which GetDatagraphData ensures.
            return textProcess(additionalInfo[index], additionalInfo.Count);
        }
        else
            return null;
    }
    
    // For UI Name currently
    public virtual string GetParentName()
    {
        return hitTransform ? hitTransform.name : null;
    }
    
    private string textProcess(string s, int additionalInfoCount)
    {
    	StringBuilder sb = new StringBuilder();
    	if (String.IsNullOrEmpty(s))
    		s = String.Empty;
        // Removes the 7-character HEALTH: prefix.
        if (s.StartsWith("HEALTH:"))
            s = s.Substring(7);
    	
    	string word = null;
    	string[] words = null;
    	int wordsTotal = 0;
    	// Replace random float placeholders
    	if (s.IndexOf("RANDOM_FLOAT", 0) >= 0) {
    		// Random values are rounded to two decimals: low between 0.1 and 0.3, high between 0.7
    		// and 0.9.
    		float lowValue = (float)(Math.Round((UnityEngine.Random.Range(0.1f, 0.3f) * 100)) * 0.01f);
    		float highValue = (float)(Math.Round((UnityEngine.Random.Range(0.7f, 0.9f) * 100)) * 0.01f);
    		s = s.Replace("RANDOM_FLOAT_LOW", lowValue.ToString());
    		s = s.Replace("RANDOM_FLOAT_HIGH", highValue.ToString());
		}
    	// Bar splitting, one line per segment, happens only when the first bar is past position 0;
    	// a string starting with a bar goes to word wrapping with its bars kept.
    	if (s.IndexOf("|") > 0) {
	    	words = s.Split('|') as string[];
	    	for (int i=0; i<words.Length; i++)
	    	{
	    		word = words[i];
	    		sb.Append(word);
	    		sb.Append("\n");
	    	}
    	} else {
	    	// Splits on whitespace and counts letters only; a line break follows the word that
	    	// brings the count to 25 or more, so alpha beta gamma delta epsilon breaks after
	    	// epsilon at 26. Every word keeps a trailing space.
	    	words = s.Split();
	    	for (int i=0; i<words.Length; i++)
	    	{
	    		word = words[i];
	    		wordsTotal += word.Length;
	    		sb.Append(word);
	    		sb.Append(" ");
	    		if (wordsTotal >= 25)
	    		{
	    			sb.Append("\n");
	    			wordsTotal = 0;
	    		}
	    	}
    	}
    	return sb.ToString();
    }
    
    public virtual void ResetJSON()
    {
        // Empties the loaded entries so LoadFromJSON can run again.
        datagraphObjects.Clear();
    }



	#region UNITY Callback Functions

	public virtual void Main()
	{
	}

	#endregion
}
