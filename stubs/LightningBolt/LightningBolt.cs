// Stand-in for the procedural LightningBolt effect component: holds its target and is switched on and off; nothing is drawn.
using UnityEngine;

public class LightningBolt : MonoBehaviour
{
    public Transform target;

    public void Enable()
    {
        enabled = true;
    }

    public void Disable()
    {
        enabled = false;
    }
}
