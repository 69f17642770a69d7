using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI.Extensions
{
    [AddComponentMenu("UI/Customize Raw Image")]
    public class CustomizedRawImage : RawImage
    {
        protected override void Awake()
        {
            // disable this representation of raw image
            // so that it wont't try to show an unspecified image
            enabled = false;
        }

        public void SetImage(string url)
        {
            ImageLoader.LoadImage(url, SetTexture);
        }

        private void SetTexture(Texture2D texture) {
            base.texture = texture;

            // enlarge the image so that we won't see black spaces
            float widthRatio = rectTransform.rect.width / base.texture.width;
            float heightRatio = rectTransform.rect.height / base.texture.height;
            if (widthRatio < heightRatio)
            {
                widthRatio /= heightRatio;
                heightRatio = 1;
            }
            else
            {
                heightRatio /= widthRatio;
                widthRatio = 1;
            }

            uvRect = new Rect((1 - widthRatio) / 2, (1 - heightRatio) / 2, widthRatio, heightRatio);

            // re-enable this representation of raw image
            enabled = true;
        }
    }
}
