using System;
using UnityEngine;
using Boo.Lang;
using UnityScript.Lang;
using Random = UnityEngine.Random;
