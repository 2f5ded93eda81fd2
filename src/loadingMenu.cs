/*
 * Shows a message on a serialized UI text and shows or hides this panel's object.
 */
using UnityEngine;
using UnityEngine.UI;

public class loadingMenu : MonoBehaviour
{
    [SerializeField]
    Text _messageText = null;

    /// <summary>
    /// Write-only; changes the text without showing or hiding the panel.
    /// </summary>
    public string Message { set => _messageText.text = value; }

    public void OpenMenu(string message)
    {
        _messageText.text = message;
        gameObject.SetActive(true);
    }

    public void CloseMenu()
    {
        gameObject.SetActive(false);
    }
}
