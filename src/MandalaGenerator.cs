/*
 * Mirrors one drawn stroke onto _numberOfPoints line objects spread at equal angles around the
 * drawing plane's center, giving a radially repeated pattern. Start clones the initial line object
 * under _mandala and InitializeMandala turns each copy into place. Each frame, a first touch that
 * hits a collider appends the hit point to every line. When the touch ends, OnMandalaDrawn is
 * raised and all lines are simplified. A coroutine gives every line the same gradient, stepping
 * through the list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class MandalaGenerator : MonoBehaviour
{
    [SerializeField] private int _numberOfPoints = 8;
    [SerializeField] private float _postSimplifyTolerance = 0.01f;
    [SerializeField] private float _gradientSwitchDuration = 1f;

    [SerializeField]
    private List<Gradient> _gradients;

    [SerializeField] private GameObject _drawingPlane;
    [SerializeField] private GameObject _mandala;
    [SerializeField] private GameObject _initialLineObject;
    private LineRenderer _initialLine;

    private List<GameObject> _lineObjects;
    private List<LineRenderer> _lines;
    /// <summary>
    /// Shared point count for all lines; every line gets the same points, so one counter indexes
    /// them all.
    /// </summary>
    private int _linePoints;

    Color[] colors = new Color[2];


    public delegate void DrawnMandalaEvent();
    public event DrawnMandalaEvent OnMandalaDrawn;

    public bool drawOverUI;

    private void Start()
    {
        _initialLine = _initialLineObject.GetComponentInChildren<LineRenderer>();
        Vector3 rotatePoint = _initialLineObject.transform.position;
        // Lifts the initial line object by its start width; InitializeMandala later sets every
        // line object's position again.
        rotatePoint.y += _initialLine.startWidth;
        _initialLineObject.transform.position = rotatePoint;

        _lineObjects = new List<GameObject>(_numberOfPoints);
        _lines = new List<LineRenderer>(_numberOfPoints);
        _lineObjects.Add(_initialLineObject);
        _lines.Add(_initialLine);

        // Counts down to 2, so it makes _numberOfPoints - 1 clones: with 8, seven clones plus the
        // initial object give 8 lines.
        for (int i = _numberOfPoints; i > 1; i--)
        {
            var lineObj = Instantiate(_initialLineObject, _mandala.transform);
            lineObj.transform.position = rotatePoint;
            _lineObjects.Add(lineObj);

            var line = lineObj.GetComponentInChildren<LineRenderer>();
            _lines.Add(line);
        }

        InitializeMandala();

        StartCoroutine(AnimateLineGradients());
    }

    private int _gradientIndex = 0;
    IEnumerator AnimateLineGradients()
    {
        // Runs only while the list holds exactly _numberOfPoints lines, which Start sets up before
        // starting this coroutine.
        while (_lines != null && _lines.Count == _numberOfPoints)
        {
            foreach (var line in _lines)
            {
                // Wraps the index so it cycles through the gradients; it advances once per cycle,
                // so all lines share one gradient at a time.
                if (_gradientIndex == _gradients.Count)
                {
                    _gradientIndex = 0;
                }
                line.colorGradient = _gradients[_gradientIndex];
            }
            _gradientIndex++;
            yield return new WaitForSecondsRealtime(_gradientSwitchDuration);
        }
        yield return null;
    }

    void SetColor(LineRenderer lineRenderer)
    {
        colors[0] = Color.red;
        colors[1] = Color.blue;
        // Alternates red and blue on each call; accessing material gives each renderer its own
        // material instance.
        if (colorindex == colors.Length)
        {
            colorindex = 0;
        }
        lineRenderer.material.SetColor("_Color", colors[colorindex]);
        lineRenderer.material.SetColor("_MKGlowColor", colors[colorindex]);
        colorindex++;
    }

    private void InitializeMandala()
    {
        Vector3 rotatePoint = _drawingPlane.GetComponent<MeshRenderer>().bounds.center;
        _linePoints = 0;
        // With 8 lines the step is 45 degrees, and since the first angle is also 45, the objects
        // end at 45, 90, up to 360.
        float angle = 360f / _numberOfPoints;
        float angleRotated = angle;

        foreach (var lineObj in _lineObjects)
        {
            // Each object is reset to the origin, raised by twice the start width, and given no
            // rotation before it is turned, so repeated calls do not add up.
            lineObj.transform.position = Vector3.zero + new Vector3(0, _initialLine.startWidth * 2, 0);
            lineObj.transform.rotation = Quaternion.identity;
            // RotateAround moves and turns the object about the plane's center on the world up
            // axis.
            lineObj.transform.RotateAround(rotatePoint, Vector3.up, angleRotated);
            angleRotated += angle;
        }
    }

    void Update()
    {
        PhoneInputHandler();
    }

    private void SimplifyLine()
    {
        foreach (var line in _lines)
        {
            line.Simplify(_postSimplifyTolerance);
        }

        // Re-reads the count from the first line so the next point is appended after the
        // simplified points.
        _linePoints = _lines[0].positionCount;
    }
    private int colorindex;
    private void PhoneInputHandler()
    {
        if (Input.touchCount > 0)
        {
            Touch touch = Input.touches[0];
            if (drawOverUI || !EventSystem.current.IsPointerOverGameObject(touch.fingerId))
            {
                // There is no distance threshold: every frame the touch hits a collider, in any
                // phase, adds one point to every line.
                if (Physics.Raycast(Camera.main.ScreenPointToRay(touch.position), out RaycastHit hit))
                {
                    _linePoints = _linePoints + 1;
                    foreach (var line in _lines)
                    {
                        line.positionCount = _linePoints;
                        // Each line stores the same world hit point; the symmetry comes from each
                        // line object's own rotation.
                        line.SetPosition(_linePoints - 1, hit.point);
                    }
                }
                // The event is raised before simplifying, so handlers see the full, unsimplified
                // lines.
                if (touch.phase == TouchPhase.Ended)
                {
                    if (OnMandalaDrawn != null)
                    {
                        OnMandalaDrawn();
                    }
                    SimplifyLine();
                }
            }
        }
    }
    private void EditorInputHandler()
    {
        // True when the pointer is not over UI or drawOverUI is set; it gates both adding points
        // and finishing the stroke.
        bool onUI = drawOverUI || !EventSystem.current.IsPointerOverGameObject();
        if (Input.GetMouseButton(0) && onUI)
        {
            Vector3 MousePosition = Input.mousePosition;

            if (Physics.Raycast(Camera.main.ScreenPointToRay(MousePosition), out RaycastHit hit))
            {
                _linePoints = _linePoints + 1;
                foreach (var line in _lines)
                {
                    line.positionCount = _linePoints;
                    line.SetPosition(_linePoints - 1, hit.point);
                }
            }
        }

        if (Input.GetMouseButtonUp(0) && onUI)
        {
            if (OnMandalaDrawn != null)
            {
                OnMandalaDrawn();
            }
            SimplifyLine();
        }
    }

    public void ResetMandala()
    {
        _linePoints = 0;
        foreach (var line in _lines)
        {
            line.positionCount = 0;
        }
        // Clears every line first, then puts the line objects back at their starting angles.
        InitializeMandala();
    }

    public void ResetCenter()
    {
        // Moves this object to the center of the drawing plane's render bounds.
        gameObject.transform.position = _drawingPlane.GetComponent<MeshRenderer>().bounds.center;
    }
}
