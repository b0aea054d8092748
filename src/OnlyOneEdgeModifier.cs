/*
 * A procedural image modifier registered as "Only One Edge" that rounds only the two corners
 * touching one chosen side, using a single serialized radius and leaving the other two components
 * at zero.
 */
using UnityEngine;
using UnityEngine.UI.ProceduralImage;

[ModifierID("Only One Edge")]
public class OnlyOneEdgeModifier : ProceduralImageModifier
{
    public enum ProceduralImageEdge
    {
        Top,
        Bottom,
        Left,
        Right
    }

    [SerializeField] private float radius;
    [SerializeField] private ProceduralImageEdge side;

    public float Radius { get => radius; set => radius = value; }
    public ProceduralImageEdge Side { get => side; set => side = value; }

    public override Vector4 CalculateRadius(Rect imageRect)
    {
        // Each case fills the two components next to the chosen side, so adjacent sides share one
        // component: Top sets x and y, Right sets y and z. Any other enum value yields all zeros.
        switch (side)
        {
            case ProceduralImageEdge.Top: return new Vector4(radius, radius, 0, 0);
            case ProceduralImageEdge.Right: return new Vector4(0, radius, radius, 0);
            case ProceduralImageEdge.Bottom: return new Vector4(0, 0, radius, radius);
            case ProceduralImageEdge.Left: return new Vector4(radius, 0, 0, radius);
            default: return new Vector4(0, 0, 0, 0);
        }
    }
}
