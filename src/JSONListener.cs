/*
 * Contract for components that receive parsed SimpleJSON nodes, with calls to reset and to check
 * whether they are initialized.
 */
using UnityEngine;
using SimpleJSON;

public interface JSONListener {
    void Reset();
    void HandleLoadJSON(JSONFilename jsonFilename, JSONNode jsonNode);
    bool IsInitialized();
    JSONFilename[] GetJSONFilenames();
}
