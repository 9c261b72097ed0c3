/*
 * Immutable console entry holding its text, an identifier string, a sound value and an important
 * flag. All four are fixed by a constructor and read back through virtual getters.
 */
using System;
using UnityEngine;

[System.Serializable]
public class ConsoleText
{
    private string text;
    private string GUID;
    private ConsoleTextSound consoleTextSound;
    private bool important;

    /// <summary>
    /// This overload always leaves the entry marked not important.
    /// </summary>
    public ConsoleText(string txt, string guid, ConsoleTextSound sound)
    {
        text = txt;
        GUID = guid;
        consoleTextSound = sound;
        important = false;
    }

    public ConsoleText(string txt, string guid, ConsoleTextSound sound, bool imp)
    {
        text = txt;
        GUID = guid;
        consoleTextSound = sound;
        important = imp;
    }

    public virtual bool IsImportant()
    {
        return important;
    }

    public virtual string GetText()
    {
        return text;
    }

    public virtual string GetGUID()
    {
        return GUID;
    }

    public virtual ConsoleTextSound GetConsoleTextSound()
    {
        return consoleTextSound;
    }
}
