// Stand-in for the ad SDK's Unity Ads component: empty, as no ad is shown.
using UnityEngine;

public class AdsUnity : MonoBehaviour
{
}
