/*
 * Two conversion types, Type1 at zero and Type2.
 */
using System;

using UnityEngine;

[Serializable]
public enum TestConversionType {
    Type1,
    Type2
}
