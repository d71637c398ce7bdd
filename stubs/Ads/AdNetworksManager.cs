// Stand-in for the ad SDK's manager: counts the plots that would bring an ad; none is shown.
using UnityEngine;

public class AdNetworksManager : MonoBehaviour
{
    public static AdNetworksManager instance;

    public int plotsCounter;

    private void Awake()
    {
        instance = this;
    }

    public void TickCounter()
    {
        plotsCounter++;
    }
}
