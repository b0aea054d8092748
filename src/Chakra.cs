/*
 * Spins a lit chakra about the vertical axis. StartFirework starts a ramp-up coroutine and
 * schedules StopSpinning early enough that the ramp-down ends with particleActiveTime. In both
 * phases, a 0–1 curve input grows by Time.deltaTime divided by that phase's length. An
 * AnimationCurve maps this input onto _maxAngularVelocity, and the result is applied as a downward
 * angular velocity. The ramp-down also shrinks the particle system by the same curve, then zeroes
 * spin and scale and stops it. OnEnable resets the flag and input for reuse.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Chakra : Fireworks
{
    [SerializeField] float _maxAngularVelocity = 100f;
    [SerializeField] float _velocityIncreaseTimePeriod = 1f;
    [SerializeField] float _velocityDecreaseTimePeriod = 1f;

    [SerializeField] AnimationCurve _velocityIncreaseCurve;
    [SerializeField] AnimationCurve _velocityDecreaseCurve;

    float _currentAngularVelocity = 0f;

    float _curveXinput = 0f;

    bool _isSpinning = true;

    Vector3 _originalParticleScale;

    void OnEnable()
    {
        base.OnEnable();
        // Unity clamps angular velocity to maxAngularVelocity, so the cap is raised to the
        // configured peak before the curve drives it.
        currentRigidbody.maxAngularVelocity = _maxAngularVelocity;
        _isSpinning = true;
        _curveXinput = 0f;
    }

    public override void StartFirework()
    {
        base.StartFirework();

        _originalParticleScale = fireworkParticleSystem.transform.localScale;

        StartCoroutine(StartSpinning());

        // Example: with particleActiveTime 5 and a decrease period of 1, the slowdown starts at 4
        // seconds.
        Invoke("StopSpinning", fireworksConfig.particleActiveTime - _velocityDecreaseTimePeriod);
    }

    IEnumerator StartSpinning()
    {
        while (_isSpinning)
        {
            // With a period of 1 and 0.02 s steps, the input reaches 1 after 50 steps and then
            // stays clamped there.
            _curveXinput += 1/_velocityIncreaseTimePeriod * Time.deltaTime;
            _curveXinput = Mathf.Clamp(_curveXinput, 0, 1);

            _currentAngularVelocity = _maxAngularVelocity * _velocityIncreaseCurve.Evaluate(_curveXinput);
            currentRigidbody.angularVelocity = Vector3.down * _currentAngularVelocity;

            yield return new WaitForFixedUpdate();
        }
        
        yield return null;
    }

    void StopSpinning()
    {
        _isSpinning = false;
        _curveXinput = 0f;

        StartCoroutine(GraduallyDecreaseVelocity());
    }

    IEnumerator GraduallyDecreaseVelocity()
    {
        // Spin is always written as Vector3.down times the curve value, so y stays negative while
        // spinning; the loop ends once the curve brings it to zero.
        while (currentRigidbody.angularVelocity.y < 0)
        {
            _curveXinput += 1/_velocityDecreaseTimePeriod * Time.deltaTime;
            _curveXinput = Mathf.Clamp(_curveXinput, 0, 1);

            fireworkParticleSystem.transform.localScale = _originalParticleScale * _velocityDecreaseCurve.Evaluate(_curveXinput);
            _currentAngularVelocity = _maxAngularVelocity * _velocityDecreaseCurve.Evaluate(_curveXinput);
            currentRigidbody.angularVelocity = Vector3.down * _currentAngularVelocity;

            yield return new WaitForFixedUpdate();
        }

        fireworkParticleSystem.transform.localScale = Vector3.zero;
        _currentAngularVelocity = 0f;
        currentRigidbody.angularVelocity = Vector3.zero;
        fireworkParticleSystem.Stop();

        yield return null;
    }
}
