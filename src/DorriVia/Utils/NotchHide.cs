/*
 * HideNotch shifts the canvas content root 54 units right and pulls the cover image's right edge
 * to width minus 54 units left of its right anchor. On an image that stretches across the canvas,
 * this leaves a 54-unit strip over the left edge. It then shows the image.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DorriVia.Utils {
    public class NotchHide : MonoBehaviour {
        public Image notchHideImage;
        public RectTransform canvasRectTransform;
        public RectTransform canvasChildRootRect;

        bool iPhoneX;

        private void Awake() {
         
        }

        void HideNotch() {
            this.canvasChildRootRect.offsetMin = this.canvasChildRootRect.offsetMin + new Vector2(54, 0);
            this.notchHideImage.GetComponent<RectTransform>().offsetMax = -new Vector2(this.canvasRectTransform.rect.width - 54, 0);

            this.notchHideImage.enabled = true;
        }
    }
}
