/// <summary>
/// This JSON handling class passes the UI element descriptions from JSONFilename.UIElements to the InteractiveUIElementHandler.
/// </summary>
[System.Serializable]
public class InteractiveUIElementJSON : JSONListener
{
    public InteractiveUIElementHandler interactiveUIElementHandler;
    private bool init;

    public virtual void HandleLoadJSON(JSONFilename jsonFilename, SimpleJSON.JSONNode jsonNode)
    {
        // Loads of any other file are ignored. init turns true after the first UIElements load,
        // and Reset leaves it set.
        if (jsonFilename == JSONFilename.UIElements)
        {
            interactiveUIElementHandler.LoadFromJSON(jsonNode);
            init = true;
        }
    }

    public virtual void Reset()
    {
        // Clearing here lets the next load add the same names again without the handler's Add
        // throwing.
        interactiveUIElementHandler.ResetJSON();
    }

    public virtual bool IsInitialized()
    {
        return init;
    }

    public virtual JSONFilename[] GetJSONFilenames()
    {
        return new JSONFilename[] { JSONFilename.UIElements };
    }
}
