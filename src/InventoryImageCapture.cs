/*
 * Generates inventory thumbnails for prefabs that have no image yet. Start first calls DoAwake on
 * the RoboticVoice and ResourceManager found on the PlayerDataManager object, and then runs the
 * capture coroutine. For each prefab in Assets/Resources without an image, the coroutine
 * instantiates it. If the prefab has a GameDataSerializable, it places the prefab at this object's
 * position with a random rotation and has the ImageCapture on this object screenshot it. The
 * instance is destroyed after each attempt.
 */
using UnityEngine;
using System.IO;
using System.Collections;

[System.Serializable]
public class InventoryImageCapture : MonoBehaviour 
{
    private ImageCapture imageCapture;
    private Transform _transform;

    //==================================================================================================================
    public virtual void Awake () 
    {
        _transform = transform;
        imageCapture = (ImageCapture)_transform.GetComponent(typeof(ImageCapture));
    }

    //==================================================================================================================
    public virtual void Start()
    {
        Transform playerDataManager = (Transform)GameObject.Find("PlayerDataManager").GetComponent(typeof(Transform));
        RoboticVoice voice = (RoboticVoice)playerDataManager.GetComponent(typeof(RoboticVoice));
        ResourceManager resourceManager = (ResourceManager)playerDataManager.GetComponent(typeof(ResourceManager));
        voice.DoAwake();
        resourceManager.DoAwake();
        StartCoroutine(HandleResources());
    }

    //==================================================================================================================
    public virtual IEnumerator HandleResources()
    {
        // This is a relative path, so it is resolved against the process working directory.
        System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo("Assets/Resources/");

        // Get all the Prefabs in the directory
		FileInfo[] info = dir.GetFiles("*.prefab");
		// Each file costs at least one frame, and a capture adds a half-second pause.
		foreach( FileInfo f in info )
		{
            // Keeps the text before the first dot: "door.prefab" gives "door", but "a.b.prefab"
            // gives "a".
            string name = f.Name.Substring(0, f.Name.IndexOf("."));

            if ( !HasInventoryImage(name) ) 
            {
				// Loads by bare name, which works because the files sit directly under Resources.
				GameObject o = (GameObject)Object.Instantiate(Resources.Load(name, typeof(GameObject)));

                try 
                {
                    Transform t = (Transform)o.GetComponent(typeof(Transform));
                    t.name = name;
                    // GetComponentInChildren also checks the root object itself.
                    GameDataSerializable gds = (GameDataSerializable)t.GetComponentInChildren(typeof(GameDataSerializable));

                    // confirm this prefab is an InventoryItem
                    if ( gds )
                    {
                        // randomly assign a GUID(game object GUID) number so we don't record sounds, etc 
                        gds.GUID = Random.Range(10000,99999).ToString();
                        // confirm this item has Rigidbody
                        Rigidbody rgd = (Rigidbody)t.GetComponent(typeof(Rigidbody));
                        // If it has a Rigidbody we want to disable it so it doesn't factor in in the scene if an explosion goes off
                        if(rgd)
                            rgd.useGravity = false;

                        // accommodate the object in front of the camera
                        t.position = _transform.position;
                        // Uses the integer overload of Random.Range, so each angle is a whole
                        // number of degrees.
                        t.eulerAngles = new Vector3(Random.Range(0,-45), Random.Range(0,180), Random.Range(0,45));
                        // The target must be set before the capture so that this instance is the
                        // one photographed.
                        imageCapture.Target = t;
                        imageCapture.CaptureScreenshot("Assets/Resources/InventoryImages/");
                    }
                }
                catch ( System.Exception e )
                {
                    DebugLogging.LogWarning("Error capturing image for " + f.Name + ": " + e.ToString());
                }
                finally
                {
                    // Destroys the instance whether the capture succeeded or threw, so it cannot
                    // appear in the next shot.
                    if(o)
                        GameObject.Destroy(o);
                }

                // Pauses after each prefab that had no image, whether or not a capture happened.
                yield return new WaitForSeconds(0.5f);
            }
            yield return null;
		}
    }

    //==================================================================================================================
    public virtual bool HasInventoryImage(string name)
    {
        // For example, "Door" becomes a check for
        // Assets/InventoryImages/player_inventory_door.png.
        name = "player_inventory_" + name.ToLower();         
        return File.Exists("Assets/InventoryImages/" + name + ".png");
    }

}
