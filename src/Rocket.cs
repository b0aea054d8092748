/*
 * Flies the rocket child upward on start, with its collisions turned off. Each physics step adds
 * _moveToPosition times deltaTime/_timeToMove to its local position until local y passes the
 * target y. It then snaps back to its starting position and is hidden. OnEnable shows it again and
 * restores collisions.
 */
using UnityEngine;

public class Rocket : Fireworks
{
    [SerializeField] GameObject _rocket;
    [SerializeField] Vector3 _moveToPosition = Vector3.zero;
    [SerializeField] float _timeToMove = 1f;

    Rigidbody _rigidbody;

    bool _startMoving = false;

    Vector3 _originalPosition;

    private void OnEnable()
    {
        base.OnEnable();
        _rocket.SetActive(true);
        _originalPosition = _rocket.transform.localPosition;
        _startMoving = false;
        _rigidbody = _rocket.GetComponent<Rigidbody>();
        _rigidbody.detectCollisions = true;
    }

    public override void StartFirework()
    {
        base.StartFirework();
        _startMoving = true;
        _rigidbody.detectCollisions = false;
    }

    private void FixedUpdate()
    {
        if(_startMoving)
        {
            if(_rocket.transform.localPosition.y <= _moveToPosition.y)
            {
                _rocket.transform.localPosition += _moveToPosition * Time.deltaTime / _timeToMove;
            }
            else
            {
                _rocket.transform.localPosition = _originalPosition;
                _rocket.SetActive(false);
                _startMoving = false;
            }
        }
    }
}
