/*
 * Shrinks the flowerpot's particle effect to nothing over the second half of its active time. One
 * second before the half-way point, WaitToComplete records the current scale. A coroutine then
 * scales the effect by an AnimationCurve whose input rises from 0 to 1 over particleActiveTime/2.
 * Finally it zeroes the scale and stops the particles.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Flowerpot : Fireworks
{
    [SerializeField] AnimationCurve _particleDecreaseCurve;

    float _curveXInput;

    Vector3 _originalParticleScale;

    void OnEnable()
    {
        base.OnEnable();
    }

    public override void StartFirework()
    {
        base.StartFirework();

        Invoke("WaitToComplete", (fireworksConfig.particleActiveTime/2)-1);
    }

    void WaitToComplete()
    {
        _curveXInput = 0f;

        _originalParticleScale = fireworkParticleSystem.transform.localScale;
        StartCoroutine(GraduallyDecrease());
    }

    IEnumerator GraduallyDecrease()
    {
        while(fireworkParticleSystem.transform.localScale.x > 0 && fireworkParticleSystem.transform.localScale.y > 0 && fireworkParticleSystem.transform.localScale.z > 0)
        {
            // Example: particleActiveTime 6 gives a 3-second ramp, adding about 0.0067 per 0.02 s
            // step.
            _curveXInput += (1/(fireworksConfig.particleActiveTime/2)) * Time.deltaTime;
            _curveXInput = Mathf.Clamp(_curveXInput, 0, 1);

            fireworkParticleSystem.transform.localScale = _originalParticleScale * _particleDecreaseCurve.Evaluate(_curveXInput);
            yield return new WaitForFixedUpdate();
        }
        fireworkParticleSystem.transform.localScale = Vector3.zero;

        fireworkParticleSystem.Stop();
    }
}
