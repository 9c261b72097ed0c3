// Stand-in for Unity's UnityEngine.Joint and FixedJoint: nothing is joined.
using System;

namespace UnityEngine
{
    public class Joint : Component
    {
    }

    public class FixedJoint : Joint
    {
    }
}
