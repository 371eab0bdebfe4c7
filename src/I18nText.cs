/*
 * Sets the Text component on the same object to the localized string for Key when the object
 * starts.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixritra {
    public class I18nText : MonoBehaviour {
        [SerializeField]
        private string Key;

        void Start() {
            Text text = GetComponent<Text>();
            if (text != null) {
                text.text = I18n.Get(Key);
            }
        }
    }
}
