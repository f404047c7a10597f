/*
 * Shows a loading screen with a filling bar and animated spinner parts. In the GameLoad scene it
 * also starts the ads and then loads the Ui scene. LoadLevel sets the target screen in GameUi.Scr,
 * and ShowLoadScreen starts the scene load with activation held back. The bar advances on a timer,
 * and the new scene is allowed in only when the bar reaches 100. Update redraws the bar from
 * progress every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameLoading : MonoBehaviour
{
    private int progress;
    private AsyncOperation asyncLoad;

    private int cnt;
    private int cnt1;

    private bool isLoad;

    private float inc;

    float[] x = { -20.7F, -9.9F, 0.5F, 10.2F, 20.8F };

    void Awake()
    {
        if (SceneManager.GetActiveScene().name == "GameLoad")
        {
            // Ads are set up here, in the GameLoad scene only.
            AdManager.Instance.Init();
            AdManager.Instance.LoadInterstitial();
            AdManager.Instance.LoadBanner();
            AdManager.Instance.LoadRewardVideo();
        }
    }


    // Start is called before the first frame update
    void Start()
    {
        if (SceneManager.GetActiveScene().name == "GameLoad")
        {
            Debug.Log("innnnnnnnnnnnn GameLoad22222222222");

            if(SceneManager.GetActiveScene().name == "GameLoad")
            {
                Debug.Log("innnnnnnnnnnnn GameLoad       " + SceneManager.GetActiveScene().name);
                LoadLevel("Ui", (int)GameUi.GameScr.MenuScr);
            }
        }
    }

    void Set()
    {
        // The bar starts at 7 percent rather than empty.
        progress = 7;
        transform.GetChild(2).GetComponent<Image>().fillAmount = .05f;
    }

    // Update is called once per frame
    void Update()
    {
        transform.GetChild(2).GetComponent<Image>().fillAmount = progress * 1F / 100;
        transform.GetChild(3).GetChild(0).Rotate( Vector3.forward * (Time.deltaTime * 100F));
        transform.GetChild(3).GetChild(1).Rotate(Vector3.forward * (Time.deltaTime * 50F));
        transform.GetChild(3).GetChild(2).Rotate(Vector3.back * (Time.deltaTime * 100F));

        // The dot steps through the five x positions, moving on every 6th frame and wrapping after
        // the last, so one full cycle takes 30 frames.
        transform.GetChild(3).GetChild(3).GetChild(1).GetComponent<RectTransform>().anchoredPosition = new Vector2(x[cnt], -9.15F);
        cnt1++;
        if(cnt1%6 == 0)
        {
            cnt++;
        }
        cnt %= x.Length;
    }



    public void LoadLevel(string name, int scr)
    {
        Set();
        GameUi.Scr = (GameUi.GameScr)scr;
        transform.GetChild(1).GetComponent<Image>().enabled = true;
        StartCoroutine(ShowLoadScreen(name));
    }

    IEnumerator ShowLoadScreen(string _LevName)
    {
        asyncLoad = SceneManager.LoadSceneAsync(_LevName);
        // Holding activation keeps the loading screen up until the bar finishes.
        asyncLoad.allowSceneActivation = false;
        yield return new WaitForSeconds(1F);
        while (!isLoad)
        {
            yield return new WaitForSeconds(0.1f);
            // Truncating Random.Range(1F, 2F) gives 1 unless the draw is exactly 2. The bar
            // therefore gains about 1 percent per 0.1 seconds, taking about 9.3 seconds from 7 to
            // 100 after the first one-second wait.
            inc = Random.Range(1F,2F);
            if (progress < 100)
                progress+=(int)inc;

            if (progress >= 100)
            {
                asyncLoad.allowSceneActivation = true;
                AdManager.Instance.HideBanner();
                // isLoad ends the loop, so activation and hiding the banner happen once.
                isLoad = true;
            }
        }
        yield return null;

    }
}
