using System.Collections.Generic;
using UnityEngine;

public class PresentRandomizer : MonoBehaviour
{
    private List<GameObject> _childObjects;

    void Start()
    {
        _childObjects = new List<GameObject>();

        //Get all children and add to list only if they are not this gameobject - this is done because its a childlist we are accessing
        foreach (Transform childObject in transform)
        {
            if (childObject == transform)
                continue;

            _childObjects.Add(childObject.gameObject);
        }

        // The upper bound is exclusive, so the index is always a valid child; with no children
        // nothing is toggled.
        int randomChild = Random.Range(0, _childObjects.Count);

        for(int i=0; i < _childObjects.Count; i++)
        {
            if(i == randomChild) //Only active present will be random child
            {
                _childObjects[i].SetActive(true);
            }
            else
            {
                _childObjects[i].SetActive(false);
            }
        }
    }
}
