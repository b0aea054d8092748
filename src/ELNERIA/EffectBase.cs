/*
 * Holds static state shared by every instance: a flag backed by a private field and exposed
 * through a property, and one string-keyed map of render textures.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ELNERIA
{
    public class EffectBase : MonoBehaviour
    {
        public static bool InsideRendering
        {
            get { return _insiderendering; }
            set { _insiderendering = value; }
        }

        public static Dictionary<string, RenderTexture> AlreadyRendered =
            new Dictionary<string, RenderTexture>(); 

        private static bool _insiderendering = false;
    }
}
