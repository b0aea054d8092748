/*
 * Starts its AudioSource only for the first instance to run Start, since the flag is static and
 * shared.
 */
using UnityEngine;

public class MusicPlayer : MonoBehaviour
{

    public static bool isPlaying = false;

    void Start()
    {
        if(!isPlaying)
        {
            GetComponent<AudioSource>().Play();
            isPlaying = true;
        }
    }
}
