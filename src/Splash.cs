/*
 * Splash routine: sets a flag in PlayerData, starts KiiManager initialization, and waits frame by
 * frame until its callback fires, whatever the result. It then waits three seconds and loads scene
 * index 1 asynchronously.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Splash : MonoBehaviour
{
    private bool stop = false;

    IEnumerator Start()
    {
        PlayerData.SetBool("new", true);
        KiiManager.Instance.Init((result) => stop = true);
        while (!stop)
        {
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForSeconds(3f);
        SceneManager.LoadSceneAsync(1);
    }
}
