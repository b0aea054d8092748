/*
 * A procedural image modifier that applies one serialized radius to all four corners, whatever the
 * image rect.
 */
using UnityEngine;
using UnityEngine.UI.ProceduralImage;

[ModifierID("Uniform")]
public class UniformModifier : ProceduralImageModifier
{
    [SerializeField] private float radius;

    public float Radius { get => radius; set => radius = value; }

    public override Vector4 CalculateRadius(Rect imageRect)
    {
        return new Vector4(radius, radius, radius, radius);
    }
}
