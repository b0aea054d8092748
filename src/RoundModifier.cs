/*
 * A procedural image modifier that gives every corner half the shorter side of the rect; a 200×80
 * rect gets radius 40 on all four corners.
 */
using UnityEngine;
using UnityEngine.UI.ProceduralImage;

[ModifierID("Round")]
public class RoundModifier : ProceduralImageModifier
{
    public override Vector4 CalculateRadius(Rect imageRect)
    {
        float defRad = Mathf.Min(imageRect.width, imageRect.height) * 0.5f;
        return new Vector4(defRad, defRad, defRad, defRad);
    }
}
