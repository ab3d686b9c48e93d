using UnityEngine;

/// <summary>
/// Added by ClientProxy once the start has ended; no script here calls into it.
/// </summary>
public class GoogleMobileAdsScript : MonoBehaviour
{
}
