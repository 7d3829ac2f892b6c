using UnityEngine;

/// <summary>
/// A fullscreen ad shown without a network; clicking it calls Click.
/// </summary>
public class OfflineAdsFullscreen : MonoBehaviour
{
    public virtual void Click()
    {
    }
}
