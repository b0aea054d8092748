using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ObjectDestroyer : MonoBehaviour
{
    [SerializeField]
    FireworkConfig _fireworkConfig;
    [SerializeField]
    bool _destoryAfter;
    /*
     *  This method starts the check to destory object when object is outside of bound and activate the timer to destory object in case bound failed
     * 
     */
    public void StartDestruction()
    {
        // Ends on whichever comes first: falling below y = -10 (checked once a second) or the
        // delay timer. InstantDestroy cancels the other path.
        StartCoroutine(CheckOutOfBoundObject());
        Invoke("Destroy", _fireworkConfig.destroyDelayTime);
    }

    /*
     * This method removes the object from the scene
     * 
     * */
    private void Destroy()
    {
        // Resets the transform and the velocities so a pooled object starts clean when it is
        // reused.
        gameObject.transform.position = Vector3.zero;
        gameObject.transform.rotation = Quaternion.identity;
        gameObject.transform.parent = null;
        var RigidBodies = gameObject.GetComponentsInChildren<Rigidbody>();
        foreach (var item in RigidBodies)
        {
            item.velocity = Vector3.zero;
            item.angularVelocity = Vector3.zero;
        }
        if (_destoryAfter)
        {
            ObjectPooler.current.RemoveFromPooledObjects(_fireworkConfig.fireworkID, gameObject);
        }
        else
        {
            // An inactive object counts as free in ObjectPooler.getPooledObject and can be handed
            // out again.
            gameObject.SetActive(false);
        }

        this.enabled = false;
    }

    public void InstantDestroy()
    {
        StopAllCoroutines();
        CancelInvoke();
        Destroy();
    }

    IEnumerator CheckOutOfBoundObject()
    {
        while (gameObject.transform.position.y > -10f)
        {
            yield return new WaitForSeconds(1f);
        }
        InstantDestroy();
    }
}
