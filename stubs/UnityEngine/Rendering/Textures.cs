// Stand-in for Unity's UnityEngine.Texture, Texture2D, RenderTexture and MovieTexture: blank images; a movie only keeps whether it plays.
using System;

namespace UnityEngine
{
    public class Texture : Object
    {
        public Texture() { }
    }

    public class Texture2D : Texture
    {
        public Texture2D() { }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture() { }
    }

    public class MovieTexture : Texture
    {
        public MovieTexture() { }

        public AudioClip audioClip { get; set; }
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }
}
