/*
 * Exposes the label's text as a settable string for the dialog message.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ReplaceMenuHandler : MonoBehaviour
{
    [SerializeField]
    public TextMeshProUGUI label;
    public string text { get { return label.text; } set { label.text = value; } }
}
