/*
 * A procedural image modifier registered as "Free" that returns its serialized four-component
 * radius unchanged, whatever the image rect.
 */
using UnityEngine;
using UnityEngine.UI.ProceduralImage;

[ModifierID("Free")]
public class FreeModifier : ProceduralImageModifier
{
    [SerializeField] private Vector4 radius;

    public Vector4 Radius { get => radius; set => radius = value; }

    public override Vector4 CalculateRadius(Rect imageRect)
    {
        return radius;
    }
}
