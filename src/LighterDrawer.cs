/*
 * Draws freehand strokes from the first touch as points on LineRenderers at a fixed distance in
 * front of a camera. Points always go into the last line in _lines; when the touch ends, that
 * stroke is simplified, the template line is cloned under this object and appended as the new
 * drawing target, and OnLineDrawn is raised. A half-second repeating invoke simplifies long
 * strokes, and a coroutine gives every line the same gradient, stepping through the list.
 * ResetLine empties the template line and destroys all the clones.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class LighterDrawer : MonoBehaviour
{
    /// <summary>
    /// Once the current stroke holds more points than this, the periodic SimplifyLine pass reduces
    /// it.
    /// </summary>
    [SerializeField] private int _maxNumberOfPoints = 100;
    [SerializeField] private float _simplifyTolerance = 0.01f;
    /// <summary>
    /// A touch must move more than this world distance from the last stored point to add a new one;
    /// with 0.1, a move of 0.05 adds nothing.
    /// </summary>
    [SerializeField] private float _newPointThreshold = 0.1f;
    [SerializeField] private float _zDistance = 0.5f;
    [SerializeField] private float _gradientSwitchDuration = 1f;
    [SerializeField] private Camera _camera;
    [SerializeField] private List<Gradient> _gradients;

    /// <summary>
    /// Not reset between strokes, so a new stroke's first point is measured against the previous
    /// stroke's last point.
    /// </summary>
    private Vector3 _previousPos = Vector3.zero;
    private LineRenderer _line;
    /// <summary>
    /// Number of points in the last line in _lines, which is the stroke being drawn; set back to 0
    /// whenever a new line is appended.
    /// </summary>
    private int _currentNumberOfPoints;

    private List<LineRenderer> _lines = new List<LineRenderer>();
    
    public delegate void LineDrawnEvent();
    public event LineDrawnEvent OnLineDrawn;

    public bool drawOverUI;

    private void OnEnable()
    {
        _line = gameObject.GetComponentInChildren<LineRenderer>();
        _lines = new List<LineRenderer>();
        _lines.Add(_line);
        // OnDisable cancels this invoke and the coroutine, so re-enabling starts exactly one of
        // each again.
        InvokeRepeating("SimplifyLine", 0.5f, 0.5f);
        StartCoroutine(AnimateLineGradients());
    }

    private void OnDisable()
    {
        CancelInvoke();
        StopAllCoroutines();
    }

    private int _gradientIndex = 0;
    IEnumerator AnimateLineGradients()
    {
        while (_lines != null)
        {
            foreach (var line in _lines)
            {
                // Wraps the index before use: with 3 gradients the index runs 0, 1, 2, then 3 is
                // reset to 0.
                if (_gradientIndex == _gradients.Count)
                {
                    _gradientIndex = 0;
                }
                line.colorGradient = _gradients[_gradientIndex];
            }
            // Advances once per cycle rather than once per line, so all lines show the same
            // gradient at the same time.
            _gradientIndex++;
            yield return new WaitForSecondsRealtime(_gradientSwitchDuration);
        }
        yield return null;
    }

    void Update()
    {
        PhoneInputHandler();
    }

    private void PhoneInputHandler()
    {
        if (Input.touchCount > 0)
        {
            Touch touch = Input.touches[0];
            // With drawOverUI set, strokes are drawn even when the touch is over a UI element.
            if (drawOverUI || !EventSystem.current.IsPointerOverGameObject(touch.fingerId))
            {
                if (_lines[_lines.Count - 1] != null)
                {
                    if (touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Moved)
                    {
                        var touchPos = touch.position;
                        var mousepos = _camera.ScreenToWorldPoint(new Vector3(touchPos.x, touchPos.y, _zDistance));

                        if (Vector3.Distance(_previousPos, mousepos) > _newPointThreshold)
                        {
                            // Grows the line by one and writes at the old count: with 5 points,
                            // positionCount becomes 6 and the point goes to index 5.
                            _lines[_lines.Count - 1].positionCount = _currentNumberOfPoints + 1;
                            _lines[_lines.Count - 1].SetPosition(_currentNumberOfPoints, mousepos);
                            _currentNumberOfPoints += 1;
                            _previousPos = mousepos;
                        }
                    }
                }

                if (touch.phase == TouchPhase.Ended && _currentNumberOfPoints > 0)
                {
                    SimplifyLine();
                    // The clone copies the template's positions, but the next stroke's first point
                    // sets positionCount to 1 and overwrites them.
                    var newLine = Instantiate(_line.gameObject, transform);
                    _currentNumberOfPoints = 0;
                    _lines.Add(newLine.GetComponent<LineRenderer>());
                    if (OnLineDrawn != null)
                    {
                        OnLineDrawn();
                    }
                }
            }

        }
    }
    private void EditorInputHandler()
    {
        if (drawOverUI || !EventSystem.current.IsPointerOverGameObject())
        {
            if (_lines[_lines.Count - 1] != null)
            {
                if (Input.GetMouseButton(0))
                {
                    var mousePos = _camera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, _zDistance));
                    if (Vector3.Distance(_previousPos, mousePos) > _newPointThreshold)
                    {
                        _lines[_lines.Count - 1].positionCount = _currentNumberOfPoints + 1;
                        _lines[_lines.Count - 1].SetPosition(_currentNumberOfPoints, mousePos);
                        _currentNumberOfPoints += 1;
                        _previousPos = mousePos;
                    }
                }
            }

            if (Input.GetMouseButtonUp(0) && _currentNumberOfPoints > 0)
            {
                SimplifyLine();
                var newLine = Instantiate(_line.gameObject, transform);
                _currentNumberOfPoints = 0;
                _lines.Add(newLine.GetComponent<LineRenderer>());
                if (OnLineDrawn != null)
                {
                    OnLineDrawn();
                }
            }
        }
    }

    private void SimplifyLine()
    {
        // Only runs while the primary mouse button is not held, and the count is re-read because
        // Simplify removes positions.
        if (_currentNumberOfPoints > _maxNumberOfPoints && !Input.GetMouseButton(0))
        {
            _lines[_lines.Count - 1].Simplify(_simplifyTolerance);
            _currentNumberOfPoints = _lines[_lines.Count - 1].positionCount;
        }
    }

    public void ResetLine()
    {
        if (_lines.Count > 0)
        {
            _currentNumberOfPoints = 0;
            // The template line is emptied rather than destroyed, since it is the object cloned
            // for later strokes.
            _lines[0].positionCount = 0;

            // Starts at 1 so that only the clones are destroyed and the template at index 0 is
            // kept.
            for (int i = 1; i < _lines.Count; i++)
            {
                Destroy(_lines[i].gameObject);
            }
            _lines = new List<LineRenderer>();
            _lines.Add(_line);
        }
    }

   
}
