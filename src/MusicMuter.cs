/*
 * Button handler that mutes or unmutes music and swaps the button icon. Each press looks up
 * objects by tag again, so music objects created later are included, and the first AudioSource
 * found under each object is toggled.
 */
using UnityEngine;
using UnityEngine.UI;

public class MusicMuter : MonoBehaviour
{
    [SerializeField]
    private string _searchByTag = "Music";

    [SerializeField]
    private Image _uiImage;

    [SerializeField]
    private Sprite _muteImage;

    [SerializeField]
    private Sprite _soundImage;


    private enum MusicState { Muted, Playing };

    private MusicState _currentMusicState;
    private Button _button;


    // Start is called before the first frame update
    void Start()
    {
        _button = GetComponent<Button>();
        // The state starts as Playing whatever the audio is doing, so the first press always
        // mutes.
        _currentMusicState = MusicState.Playing;

        if (_button != null)
        {
            _button.onClick.AddListener(OnButtonPressed);
        }
    }

    public void OnButtonPressed()
    {
        GameObject[] musicObjects = GameObject.FindGameObjectsWithTag(_searchByTag);
        AudioSource audio = null;
        
        if(_currentMusicState == MusicState.Playing)
        {
            foreach(GameObject m in musicObjects)
            {
                audio = m.GetComponentInChildren<AudioSource>();
                // Tagged objects without an AudioSource are skipped.
                if(audio!=null)
                    audio.mute = true;
            }

            _currentMusicState = MusicState.Muted;
            _uiImage.sprite = _muteImage;
        }
        else if (_currentMusicState == MusicState.Muted)
        {
            foreach (GameObject m in musicObjects)
            {
                audio = m.GetComponentInChildren<AudioSource>();
                if (audio != null)
                    audio.mute = false;
            }

            _currentMusicState = MusicState.Playing;
            _uiImage.sprite = _soundImage;
        }
    }
}
