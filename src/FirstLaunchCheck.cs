/*
 * Acts as the startup screen and waits for the AR subsystem to report its state. On an unsupported
 * device it shows a panel whose buttons open a store page or quit. When the session is ready, it
 * plays the logo effect and waits until its particle systems have finished. It then unsubscribes
 * from the state event and loads scene index 2 asynchronously.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.XR.ARFoundation;
using UnityEngine.SceneManagement;

public class FirstLaunchCheck : MonoBehaviour
{
    const string FIRST_LAUNCH = "first_launch";

    [SerializeField] ARSession _arSession;

    [SerializeField] GameObject _logoEffectObject;
    [SerializeField] GameObject _progressBar;
    [SerializeField] GameObject _unsupportedPanel;

    [SerializeField] UserAccountManager _userAccountManager;
    [SerializeField] GameObject _accountSyncMessage;

    [SerializeField] bool _showTutorial;

    void Awake()
    {
        if(_unsupportedPanel != null)
        {
            _unsupportedPanel.SetActive(false);
        }

        // The handler stays subscribed until StartLoadingScene removes it, once the logo effect
        // has finished.
        ARSubsystemManager.systemStateChanged += OnSystemStateChanged;
    }

    void OnSystemStateChanged(ARSystemStateChangedEventArgs obj)
    {
        switch (obj.state)
        {
            case ARSystemState.Unsupported:
                _unsupportedPanel.SetActive(true);
				break;
            case ARSystemState.Ready:
                //Session Ready
                StartCoroutine(WaitForLogoReveal());
				break;
        }
    }

    #region Logo Effect

    IEnumerator WaitForLogoReveal()
    {
        _logoEffectObject.SetActive(true);
        
        ParticleSystem[] allParticles = _logoEffectObject.GetComponentsInChildren<ParticleSystem>();
        // Checks the systems one after another every 0.1 s, passing straight over any that has
        // already stopped playing.
        foreach (ParticleSystem p in allParticles)
        {
            while(p.isPlaying)
            {
                yield return new WaitForSeconds(.1f);
            }
        }

        StartLoadingScene();
        yield return null;
    }

    void StartLoadingScene()
    {
        ARSubsystemManager.systemStateChanged -= OnSystemStateChanged;
        StartCoroutine(LoadScene(2));
    }

    IEnumerator LoadScene(int index)
    {
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(index);

        // Once the load has been requested, this stops the logo polling and any other coroutine on
        // this component, and then hides the logo.
        StopAllCoroutines();
        _logoEffectObject.SetActive(false);

        while (!asyncLoad.isDone)
        {
            yield return null;
        }
    }

    #endregion

    public void OpenPlayStore()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.google.ar.core");
    }

    public void Quit()
    {
        Application.Quit();
    }
}
