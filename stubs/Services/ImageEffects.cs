// Renderer stand-ins: camera image effects with the fields the game sets.
using UnityEngine;

namespace AmplifyColor
{
    public class AmplifyColorEffect : MonoBehaviour
    {
        public Texture LutTexture;
    }
}

namespace UnityStandardAssets.ImageEffects
{
    public class BlurOptimized : MonoBehaviour
    {
        public float blurSize;
    }
}
