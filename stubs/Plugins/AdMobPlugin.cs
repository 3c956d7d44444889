// Stand-in for the AdMob ad plugin: the scene object "AdMobPlugin" that the game shows and hides.
// It keeps whether the ad is shown and logs it; no ad is fetched. Not the plugin's code.
using UnityEngine;

public class AdMobPlugin : MonoBehaviour
{
    public bool IsShown { get; private set; }

    public void Show()
    {
        IsShown = true;
        Debug.Log("Ad shown");
    }

    public void Hide()
    {
        IsShown = false;
        Debug.Log("Ad hidden");
    }
}
