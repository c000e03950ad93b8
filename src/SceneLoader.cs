/*
 * Starts an asynchronous load of the scene at scenePath on the first Update. A coroutine then
 * copies the operation's progress into the load bar's fill amount every frame.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SceneLoader : MonoBehaviour
{
    /* UI */
    [Header("Scene Information")]
    public string scenePath;

    /* UI */
    [Header("Load Bar Variables")]
    public Image loadBar;

    /* Animation variables */
    [Header("Animation Variables")]
    public float appearDuration;
    public float loadingBarAppearDelay;

    AsyncOperation asyncOperation;
    bool loadStarted;

    void Update()
    {
        // The flag limits the load request and the coroutine to one per component.
        if (!loadStarted)
        {
            loadStarted = true;
            this.asyncOperation = SceneManager.LoadSceneAsync(this.scenePath);
            StartCoroutine(UpdateLoadBar());
        }
    }

    private IEnumerator UpdateLoadBar()
    {
        while (this.asyncOperation != null)
        {
            this.loadBar.fillAmount = asyncOperation.progress;
            yield return null;
        }
    }
}
