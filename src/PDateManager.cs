using System;
using TMPro;
using UnityEngine;

public class PDateManager : MonoBehaviour
{
    // The TMP Texts
    [SerializeField]
    TextMeshProUGUI DateText;

    /// <summary>
    /// Hours since the Unix epoch.
    /// Use this to set the date of the phone 
    /// </summary>
    public long TimeInHours
    {
        get => m_TimeInHours;
        set
        {
            if(m_TimeInHours != value)
            {
                m_TimeInHours = value;
                UpdateDateText(m_TimeInHours);
            }
        }
    }

    [SerializeField, Range(0, 70389530)]
    private long m_TimeInHours = 291323;

    void OnValidate()
    {
        UpdateDateText(m_TimeInHours);
    }

    void UpdateDateText(float Hours)
    {
        DateTime dateOffset = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc); // Unix epoch start

        DateTime givenDate = dateOffset.AddHours(Hours).ToUniversalTime();

        DateText.text = givenDate.ToString("ddd dd MMM");
    }


    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
