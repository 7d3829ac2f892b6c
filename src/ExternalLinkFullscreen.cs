/*
 * A fullscreen offline ad whose click opens the configured link.
 */
using UnityEngine;

public class ExternalLinkFullscreen : OfflineAdsFullscreen
{
    public string ExternalLink;

    public override void Click()
    {
        Application.OpenURL(ExternalLink);
    }
}
