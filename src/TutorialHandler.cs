using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows one step of the tutorial and hides the others.
/// </summary>
public class TutorialHandler : MonoBehaviour
{
    [SerializeField] private List<GameObject> _steps = new List<GameObject>();

    public void StartTutorial(int step)
    {
        for (int i = 0; i < _steps.Count; i++)
        {
            _steps[i].SetActive(i == step);
        }
    }
}
