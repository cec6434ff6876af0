using UnityEngine;
using UnityEngine.UI;

namespace DorviNex
{
    /// <summary>
    /// Sits beside a Text and takes the font of the current language.
    /// </summary>
    public class LocalizationFont : MonoBehaviour
    {
        public void ApplyTextFontByConfig(Font font)
        {
            Text text = GetComponent<Text>();
            if (text != null)
            {
                text.font = font;
            }
        }
    }
}
