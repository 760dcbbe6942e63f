/*
 * Resurrect button: a click, while the game is not paused and with no woops popup or pending ad,
 * shows a Unity Ads rewarded video. A finished view resurrects the knight and removes the parent
 * panel. A skipped or failed view, or an ad that is not ready, opens the woops popup instead.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class resu : MonoBehaviour
{
    public GameObject woops;

    knightController knight;
    timerScript timer;
    bool showing;

    void Start()
    {
        knight = GameObject.Find("knight").GetComponent<knightController>();
        timer = GameObject.Find("timer").GetComponent<timerScript>();
    }

    private void OnMouseDown()
    {
        if (!timer.paused && !woops.activeSelf && !showing)
        {
            ShowRewardedAd();

        }
    }

    public void ShowRewardedAd()
    {
        // showing blocks repeat taps while an ad is pending and is reset when no ad is shown or it
        // does not finish.
        showing = true;
        // The outcome arrives later in HandleShowResult through resultCallback.
        if (Advertisement.IsReady("rewardedVideo"))
        {
            var options = new ShowOptions
            {
                resultCallback = HandleShowResult
            };
            Advertisement.Show("rewardedVideo", options);
        }
        else
        {
            showing = false;
            woops.SetActive(true);
        }
    }

    void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:

                knight.resurrect();
                // showing stays set here, since the button is destroyed along with its parent.
                Destroy(transform.parent.gameObject);
                break;
            case ShowResult.Skipped:       
                showing = false;
                woops.SetActive(true);
                break;
            case ShowResult.Failed:    
                showing = false;
                woops.SetActive(true);
                break;
        }
    }

}
