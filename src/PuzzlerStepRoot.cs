/*
 * Empty MonoBehaviour; attaching it adds no fields or behaviour.
 */
using UnityEngine;
using System;

[Serializable]
public class PuzzlerStepRoot : MonoBehaviour
{

}
