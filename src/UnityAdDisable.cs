/*
 * Every frame, shows the listed objects only while a rewarded video can play.
 */
using UnityEngine;

public class UnityAdDisable : MonoBehaviour
{
    [SerializeField]
    private GameObject[] toDisable;

    void Update()
    {
        foreach (GameObject obj in toDisable)
            obj.SetActive(UnityAdsManager.I.isUnityAdsReady());
        // The second object also requires that the gift video has not been watched yet, overriding
        // the loop's setting.
        if (toDisable.Length > 1)
            toDisable[1].SetActive(UnityAdsManager.I.isUnityAdsReady() && !HomeUI.I.videoWatched);
    }
}
