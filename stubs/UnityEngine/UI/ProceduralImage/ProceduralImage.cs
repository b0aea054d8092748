// Stand-in for the Procedural UI Image asset (UnityEngine.UI.ProceduralImage): the image works out
// its corner radii from the modifier on its object for its rect, and keeps them; nothing is drawn.
namespace UnityEngine.UI.ProceduralImage
{
    public class ProceduralImage : Image
    {
        /// <summary>The corner radii from the last Update.</summary>
        public Vector4 radius { get; private set; }

        public void Update()
        {
            var modifier = GetComponent<ProceduralImageModifier>();
            var rect = transform is RectTransform rt ? rt.rect : new Rect();
            radius = modifier != null ? modifier.CalculateRadius(rect) : Vector4.zero;
        }
    }

    public abstract class ProceduralImageModifier : MonoBehaviour
    {
        public abstract Vector4 CalculateRadius(Rect imageRect);
    }
}
