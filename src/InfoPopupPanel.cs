/*
 * Shows a message by writing it into the popup's Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoPopupPanel : MonoBehaviour {

    public Text text;

    public void SetText(string message) {
        text.text = message;
    }
}
