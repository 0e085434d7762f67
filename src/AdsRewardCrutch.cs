/*
 * Hands a rewarded-ad result to a success or fail callback at most once, from its own GameObject.
 * The factory stores the callbacks, SetAdsRewardShowed records the outcome and runs Action if the
 * app has focus, and otherwise OnApplicationFocus runs it once focus returns. Action then marks
 * itself done and destroys the object.
 */
using System;
using UnityEngine;

public class AdsRewardCrutch : MonoBehaviour
{
    protected Action successCallBack = null;
    protected Action failCallBack = null;
    private bool IsAdsRewardShowed;
    private bool actionCompleted;
    private bool resultGained;
    public static AdsRewardCrutch CreateAdsRewardCrutch(Action successCallBack, Action failCallBack = null)
    {
        GameObject go = new GameObject("AdsRewardCrutch");
        AdsRewardCrutch adsRewardCrutch = go.AddComponent<AdsRewardCrutch>();
        adsRewardCrutch.successCallBack = successCallBack;
        adsRewardCrutch.failCallBack = failCallBack;
        adsRewardCrutch.actionCompleted = false;
        adsRewardCrutch.resultGained = false;
        return adsRewardCrutch;
    }
    public void SetAdsRewardShowed(bool result)
    {
        IsAdsRewardShowed = result;
        resultGained = true;

        // A result that arrives while unfocused waits for OnApplicationFocus instead of firing
        // now.
        if (Application.isFocused)
        {
            Action();
        }
    }
    private void OnApplicationFocus(bool focus)
    {
        if (focus && resultGained)
        {
            Action();
        }
    }

    private void Action()
    {
        if (actionCompleted)
        {
            return;
        }

        // If the matching callback is null, nothing runs, but the object is still marked done and
        // destroyed.
        if (IsAdsRewardShowed && successCallBack != null)
        {
            successCallBack();
        }
        else if(!IsAdsRewardShowed && failCallBack != null)
        {
            failCallBack();
        }

        actionCompleted = true;
        Destroy(gameObject);
    }
}
