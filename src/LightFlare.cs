/*
 * Divides a child Animator's speed by the config's lightTime, so lightTime 2 doubles the
 * animation's length.
 */
using UnityEngine;

public class LightFlare : MonoBehaviour
{

    [SerializeField]
    FireworkConfig _fireworkConfig;


    void Awake()
    {
        _animator = gameObject.GetComponentInChildren<Animator>();
        if (_animator != null)
        {
            _animator.speed /= _fireworkConfig.lightTime;
        }
    }


    Animator _animator;

}
