/*
 * Declares an empty component that has no fields or behaviour.
 */
using UnityEngine;
using System;
using System.Diagnostics;

using Debug = UnityEngine.Debug;

using UnityEngine.UI;
using neo;

[Serializable]
public class TimingTest2 : MonoBehaviour {

}
