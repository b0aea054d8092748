/*
 * Draws a symmetric pattern: one point wanders at random over a plane's bounds and each
 * FixedUpdate appends its position to every line, while copies of one line object, turned evenly
 * about the plane's centre, make the repeats. OnEnable builds the copies and starts three timers:
 * speed ramps up in steps, lines are simplified once a second, and drawing stops after _drawTime.
 * The point cap is checked against the simplified count, so simplifying frees room for more
 * points.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AutomatedMandalaGenerator : MonoBehaviour
{
    [SerializeField]
    private int _numberOfPoints = 8;

    [SerializeField]
    private float _drawTime = 4.0f;

    [SerializeField]
    private float _drawSpeed = 5.0f;

    [SerializeField]
    private int _maxNumberOfPoints = 200;
    
    [SerializeField]
    private float _postSimplifyTolerance = 0.02f, _fractionOfPlaneToDraw = 1.0f;

    [SerializeField]
    private GameObject _drawingPlane, _mandala, _initialLineObject;

    private float _currentSpeed;

    private Vector3 _centerPoint = Vector3.zero;
    private Vector3 _maxPoint = Vector3.zero;
    private Vector3 _minPoint = Vector3.zero;
    private Vector3 _currentPos = Vector3.zero;
    private Vector3 _moveTowardsPos = Vector3.zero;

    private LineRenderer _initialLine;
    private List<GameObject> _lineObjects;
    private List<LineRenderer> _lines;
    private int _linePoints;
    private bool _stopDrawing;
    
    void OnEnable()
    {
        _initialLine = _initialLineObject.GetComponentInChildren<LineRenderer>();

        Vector3 spawnPos = _initialLineObject.transform.position;
        // Lifts the spawn point by the line width; every clone is placed there too.
        spawnPos.y += _initialLine.startWidth;
        _initialLineObject.transform.position = spawnPos;

        _lineObjects = new List<GameObject>(_numberOfPoints);
        _lines = new List<LineRenderer>(_numberOfPoints);

        _lineObjects.Add(_initialLineObject);
        _lines.Add(_initialLine);

        // Counts down from _numberOfPoints to 2, making one fewer clone than _numberOfPoints so
        // the original completes the set; with 8, seven clones are made.
        for (int i = _numberOfPoints; i > 1; i--)
        {
            GameObject newLine = Instantiate(_initialLineObject, _mandala.transform);
            newLine.transform.position = spawnPos;
            _lineObjects.Add(newLine);
            _lines.Add(newLine.GetComponentInChildren<LineRenderer>());
        }

        InitializeMandala();

        StartCoroutine(AfterMandalaDrawn());
        StartCoroutine(GraduallIncreaseSpeed());
        _stopDrawing = false;
        Invoke("StopDrawing", _drawTime);
    }

    private void InitializeMandala()
    {
        MeshRenderer meshRenderer = _drawingPlane.GetComponent<MeshRenderer>();
        _centerPoint = meshRenderer.bounds.center;

        _maxPoint = meshRenderer.bounds.max;
        // Multiplying world coordinates scales toward the world origin, which matches the plane
        // centre only when the plane sits there; bounds of -5 to 5 with 0.5 give -2.5 to 2.5.
        _maxPoint *= _fractionOfPlaneToDraw;
        _minPoint = meshRenderer.bounds.min;
        _minPoint *= _fractionOfPlaneToDraw;

        _currentPos = _centerPoint;
        _moveTowardsPos.x = Random.Range(_minPoint.x, _maxPoint.x);
        _moveTowardsPos.y = _maxPoint.y;
        _moveTowardsPos.z = Random.Range(_minPoint.z, _maxPoint.z);

        _linePoints = 0;

        // With 8 lines the step is 45°, and the objects turn by 45°, 90° and so on up to 360°.
        float rotateAngle = 360.0f / _numberOfPoints;
        float currentAngle = rotateAngle;

        foreach (GameObject lineObject in _lineObjects)
        {
            lineObject.transform.RotateAround(_centerPoint, Vector3.up, currentAngle);
            currentAngle += rotateAngle;
        }
    }

    void FixedUpdate()
    {
        if (_stopDrawing)
            return;

        if (_linePoints >= _maxNumberOfPoints)
            return; 

        // Exact equality works because MoveTowards returns the target itself once it is within one
        // step.
        if (_currentPos == _moveTowardsPos)
        {
            _moveTowardsPos.x = Random.Range(_minPoint.x, _maxPoint.x);
            _moveTowardsPos.z = Random.Range(_minPoint.z, _maxPoint.z);
        }

        _linePoints++;

        foreach (LineRenderer line in _lines)
        {
            line.positionCount = _linePoints;
            line.SetPosition(_linePoints - 1, _currentPos);
        }

        _currentPos = Vector3.MoveTowards(_currentPos, _moveTowardsPos, Time.deltaTime * _currentSpeed);
    }

    IEnumerator AfterMandalaDrawn()
    {
        while (_linePoints < _maxNumberOfPoints)
        {
            SimplifyLine();
            yield return new WaitForSeconds(1.0f);
        }
    }

    IEnumerator GraduallIncreaseSpeed()
    {
        // Adds 0.1 every 0.1 seconds until speed passes _drawSpeed; with 5.0 this takes about five
        // seconds and ends just over 5.
        while (_currentSpeed <= _drawSpeed)
        {
            _currentSpeed += 0.1f;
            yield return new WaitForSeconds(0.1f);
        }
    }

    private void SimplifyLine()
    {
        foreach (LineRenderer line in _lines)
            line.Simplify(_postSimplifyTolerance);

        // Every line receives the same points and tolerance, so the first line's count stands for
        // all and becomes the next write index.
        _linePoints = _lines[0].positionCount;
    }
   
    private void StopDrawing()
    {
        _stopDrawing = true;
    }
}
