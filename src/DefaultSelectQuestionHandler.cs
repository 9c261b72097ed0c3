using System;
using UnityEngine;

/// <summary>
/// Plays the question audio for every index.
/// </summary>
[Serializable]
public class DefaultSelectQuestionHandler : SelectQuestionHandler
{
    /**
     * do play the question audio
     */
    public virtual bool DoPlayQuestionAudio(int questionIndex)
    {
        return true;
    }
}
