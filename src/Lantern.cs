/*
 * Makes a sky lantern rise after it starts, at a random speed between 0.05 and _maxSpeed units per
 * second, moving it each physics step. OnEnable clears the flag so a pooled lantern starts out
 * still.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Lantern : Fireworks
{
    [SerializeField] float _maxSpeed = 1f;

    bool _isBurning = false;
    float _actualSpeed = .05f;

    private void OnEnable()
    {
        base.OnEnable();
        _isBurning = false;
    }

    public override void StartFirework()
    {
        base.StartFirework();
        _isBurning = true;
        _actualSpeed = Random.Range(.05f, _maxSpeed);
    }

    private void FixedUpdate()
    {
        if(_isBurning)
        {
            transform.Translate(Vector3.up * _actualSpeed * Time.deltaTime);
        }
    }

    IEnumerator WaitToComplete()
    {
        yield return new WaitForSeconds(fireworksConfig.particleActiveTime);
        fireworkParticleSystem.Stop();
    }
}
