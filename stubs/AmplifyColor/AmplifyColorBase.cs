// Stand-in for the Amplify Color asset's AmplifyColorBase: a colour-grading component holding its lookup textures and blend; nothing is rendered.
using UnityEngine;

public class AmplifyColorBase : MonoBehaviour
{
    public Texture LutTexture;
    public Texture LutBlendTexture;
    public float BlendAmount;
}
