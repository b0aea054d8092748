/// <summary>
/// Lazily builds a single 1×1 white sprite on the first Get call and returns that cached sprite
/// afterwards; because Unity objects compare equal to null once destroyed, a destroyed sprite is
/// rebuilt on the next call.
/// </summary>
public static class EmptySprite
{
    static UnityEngine.Sprite instance;

    public static UnityEngine.Sprite Get()
    {
        if (instance == null)
        {
            instance = OnePixelWhiteSprite();
        }

        return instance;
    }

    private static UnityEngine.Sprite OnePixelWhiteSprite()
    {
        UnityEngine.Texture2D texture = new UnityEngine.Texture2D(1, 1);
        texture.SetPixel(0, 0, UnityEngine.Color.white);
        texture.Apply();

        // The pivot is Vector2.zero, the bottom-left corner, rather than the centre.
        return UnityEngine.Sprite.Create(texture, new UnityEngine.Rect(0, 0, 1, 1), UnityEngine.Vector2.zero);
    }
}
