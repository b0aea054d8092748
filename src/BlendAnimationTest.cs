/*
 * Cycles an Animator float through evenly spaced blend values: one coroutine picks a new target
 * every _animChangeTime seconds, a second eases _blendVal toward it, and Update passes the value
 * to the Animator only when it changed.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// A utility script to test animator speed blend
/// </summary>
public class BlendAnimationTest : MonoBehaviour
{
    [SerializeField]
    private float _animChangeTime = 1.0f, _animSwitchFraction = 0.25f;

    private Animator _animator;
    [SerializeField]
    private string _blendVariableName;

    private int _numAnimations;
    private float _blendVal = 0f;
    private float _prevlendVal = 0f;
    private float _blendIncrement;

    void Start()
    {
        _animator = GetComponentInChildren<Animator>();
        _numAnimations = 3;

        // Three animations give steps of 0.5.
        _blendIncrement = 1f / (_numAnimations - 1);

        _prevlendVal = _blendVal;

        StartCoroutine("ChangeBlendVal");
    }

    IEnumerator ChangeBlendVal()
    {
        var blend = 0f;

        while (true)
        {
            //Stop Smooth transition
            StopCoroutine("SmoothBlendRoutine");

            StartCoroutine("SmoothBlendRoutine", blend);

            // The targets run 0, 0.5, 1, then wrap to 0.5 rather than 0, so 0 is used only at the
            // start.
            blend += _blendIncrement;

            if (blend > 1)
                blend = _blendIncrement;

            yield return new WaitForSeconds(_animChangeTime);
        }
    }

    //Smooth version - blend needs to be updatd in update method
    IEnumerator SmoothBlendRoutine(float finalVal)
    {
        var val = _blendVal;
        float time = 0;

        while (_blendVal != finalVal)
        {
            // Eases over _animChangeTime * _animSwitchFraction seconds, 0.25 s with the defaults;
            // Lerp clamps at 1, so _blendVal reaches finalVal exactly and the loop ends.
            _blendVal = Mathf.Lerp(val, finalVal, time / (_animChangeTime * _animSwitchFraction));

            time += Time.deltaTime;

            yield return null;
        }
        yield return null;
    }

    void Update()
    {
        if(_blendVal != _prevlendVal)
        {
            _animator.SetFloat(_blendVariableName, _blendVal);
            _prevlendVal = _blendVal;
        }
    }
}
