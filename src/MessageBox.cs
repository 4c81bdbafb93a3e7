/*
 * Shows or hides a message panel with OK and Cancel labels. Awake clears the text, sets the
 * default labels and hides the panel; DisplayMessage sets custom labels before showing the
 * message.
 */
using UnityEngine;
using TMPro;
public class MessageBox : MonoBehaviour
{
	public GameObject RootGameObject;
    public TMP_Text tmpro;
    public TMP_Text okbtntmpro;
    public TMP_Text cancelbtntmpro;
    public void Show(string text)
    {
        tmpro.text = text;
        RootGameObject.SetActive(true);
    }
    void Awake(){
        tmpro.text = "";    
        okbtntmpro.text = "OK";
        cancelbtntmpro.text = "Cancel";
		RootGameObject.SetActive(false);
    }
    /// <summary>
    /// Hide also clears the text, so the next Show must pass new text.
    /// </summary>
    public void Hide()
    {
        tmpro.text = "";
        RootGameObject.SetActive(false);
    }
    public void DisplayMessage(string message, string okButton, string cancelButton)
    {
        okbtntmpro.text = okButton;
        cancelbtntmpro.text = cancelButton;
        Show(message);
        RootGameObject.SetActive(true);
    }
}
