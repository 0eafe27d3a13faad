/*
 * On Start, loads the HanabiGame scene asynchronously in place of the current one. Activation is
 * held back for one second before the scene may switch in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadGameScript : MonoBehaviour
{
    private void Start()
    {
        StartCoroutine(LoadLevel());
    }

    public IEnumerator LoadLevel()
    {
        AsyncOperation async = SceneManager.LoadSceneAsync("HanabiGame", LoadSceneMode.Single);

        // Without this, the scene could activate as soon as it finishes loading, and the
        // one-second wait would have no effect.
        async.allowSceneActivation = false;

        yield return new WaitForSeconds(1f);

        async.allowSceneActivation = true;

        while (!async.isDone)
        {
            yield return async;
        }
    }
}
