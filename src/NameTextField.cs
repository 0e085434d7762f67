/*
 * Exposes its Text component's string as a read-write text property.
 */
using UnityEngine;
using UnityEngine.UI;

public class NameTextField : MonoBehaviour
{
    public Text TextComponent;

    public string text
    {
        get { return TextComponent.text; }
        set { TextComponent.text = value; }
    }
}
