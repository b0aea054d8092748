/*
 * A value type that bundles one procedural image's width, height, pixel-to-world scale,
 * four-corner radius and border width.
 */
namespace UnityEngine.UI.ProceduralImage
{
    public struct ProceduralImageMaterialInfo
    {
        public float width;
        public float height;
        public float pixelWorldScale;
        public Vector4 radius;
        public float borderWidth;

        public ProceduralImageMaterialInfo(float width, float height, float pixelWorldScale, Vector4 radius, float borderWidth)
        {
            this.width = width;
            this.height = height;
            this.pixelWorldScale = pixelWorldScale;
            this.radius = radius;
            this.borderWidth = borderWidth;
        }

        public override string ToString()
        {
            // Prints every field on one line for logging, abbreviating the pixel-to-world scale as
            // pws and the border width as bw.
            return $"width:{width},height:{height},pws:{pixelWorldScale},radius:{radius},bw:{borderWidth}";
        }
    }
}
