// Stand-in for the Hx Volumetric Lighting asset's HxVolumetricCamera: the camera component holds its density; nothing is rendered.
using UnityEngine;

public class HxVolumetricCamera : MonoBehaviour
{
    public float Density = 0.2f;
}
