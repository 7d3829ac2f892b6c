/*
 * Shows the landscape or portrait sprite on this object's Image to match the screen orientation.
 */
using UnityEngine;
using UnityEngine.UI;

public class OfflineAdsBanner : MonoBehaviour
{
    public Sprite Land;
    public Sprite Port;

    public void SetOrientation(ScreenOrientation orientation)
    {
        var image = GetComponent<Image>();
        // Does nothing when there is no Image; orientations other than Portrait and LandscapeLeft
        // leave the sprite as it was.
        if (image == null) return;
        if (orientation == ScreenOrientation.Portrait) {
            image.sprite = Port;
        } else if (orientation == ScreenOrientation.LandscapeLeft){
            image.sprite = Land;
        }
    }

    public void Click()
    {
    }
}
