/*
 * Drives one inventory slot for a single firework: it keeps the count text and lock overlay in
 * step with game manager events and places the firework when tapped. On start it subscribes to
 * count and lock changes and looks for a child tagged LockUI. A tap that is not a drag places the
 * firework at the center unless the config is locked or the overlay is still present.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class UIInventory : MonoBehaviour, IPointerUpHandler
{
    private const string LOCK_UI_TAG = "LockUI";

    [SerializeField]
    private FireworkConfig _fireworkConfig;
    [SerializeField]
    private TMP_Text _countText;
    private Transform _canvas ;
    private GameManager _gameManager;

    private GameObject _duplicateUIObject;

    private GameObject _lockUIObject = null;

    // Start is called before the first frame update
    void Start()
    {
        _canvas = gameObject.transform.root;

        _gameManager = GameManager.current;
        _gameManager.OnFireworkCountChanged += OnFireworkCountChanged;
        _gameManager.OnFireworkLockStatusChanged += OnFireworkLockStatusChanged;

        // Scans direct children only; if several carry the tag, the last one found is kept.
        foreach (Transform trans in transform)
        {
            if (trans.tag == LOCK_UI_TAG)
            {
                _lockUIObject = trans.gameObject;
            }
        }
    }

    private void OnFireworkCountChanged(string fireworkID, int count)
    {
        // Avoids rewriting the text when it already shows the same number.
        bool countIsSame = count.ToString() == _countText?.text;
        if (fireworkID == _fireworkConfig.fireworkID && _countText != null && !countIsSame)
        {
            _countText.text = count.ToString();
        }
    }

    private void OnFireworkLockStatusChanged(string fireworkID, bool lockStatus)
    {
        // Only an unlock event for this slot's ID removes the overlay; lock events leave it in
        // place.
        if (!lockStatus && fireworkID == _fireworkConfig.fireworkID && _lockUIObject != null)
        {
            Destroy(_lockUIObject);
            _lockUIObject = null;
        }
    }

    public void InstantiateModel(bool atCenter, Vector3 position)
    {
        if (_fireworkConfig.isLocked)
        {
            NotificationManager.Instance.ShowToast("Unlock this item from Shop.");
            return;
        }

        // An empty count shows a toast but does not return, so the placement step below still
        // runs.
        if (_gameManager.GetCurrentFireworkQunatity(_fireworkConfig.fireworkID) <= 0)
        {
            NotificationManager.Instance.ShowToast("Your collection is empty. Buy more from Shop.");
        }

        // The overlay check blocks placement while this slot still shows as locked, whatever the
        // config's lock flag says.
        if (_lockUIObject == null && _gameManager != null)
        {
            _gameManager.AddFirecracker(_fireworkConfig, atCenter, position);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (!eventData.dragging)
        {
            InstantiateModel(true, Vector3.zero);
        }
    }
}
