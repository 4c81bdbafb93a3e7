/*
 * Shows a message in a text field, then destroys its own GameObject after a timeout in seconds
 * (default 2), which makes each alert a one-shot popup.
 */
using TMPro;
using UnityEngine;

public class PopupAlertManager : MonoBehaviour
{
    [SerializeField]
    private TMP_Text AlertTextContainer;
    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void DisplayAlert(string message, float timeout = 2) 
    {
        AlertTextContainer.text = message;
        Destroy(this.gameObject, timeout);
    }
}
