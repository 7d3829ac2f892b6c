using UnityEngine;

namespace UITemplate
{
    public static class ScreenUtils
    {
        /// <summary>
        /// Pixels per dp against the 160 dpi baseline; 1 when the dpi is unknown (0).
        /// </summary>
        public static float DpxRatio()
        {
            return Screen.dpi == 0 ? 1.0f : Screen.dpi / 160.0f;
        }

        /// <summary>
        /// The UI canvas's scale factor; 1 without a canvas.
        /// </summary>
        public static float ScaleRatio()
        {
            Canvas canvas = Object.FindObjectOfType<Canvas>();
            return canvas == null ? 1.0f : canvas.scaleFactor;
        }
    }
}
