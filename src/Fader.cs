using UnityEngine;

/// <summary>
/// Shows and hides the panel it sits on.
/// </summary>
public class Fader : MonoBehaviour
{
    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
