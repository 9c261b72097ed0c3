/*
 * Pairs a wrapped news string with the count of line breaks FormatNewsText made.
 */
using System;
using UnityEngine;
using Io;

#pragma warning disable 168
#pragma warning disable 414
[Serializable]
public class NewsFormat
{
    public int linecount;
    public string news;

    public NewsFormat(int lc, string n)
    {
        linecount = lc;
        news = n;
    }
}
