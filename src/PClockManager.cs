using System;
using TMPro;
using UnityEngine;

public class PClockManager : MonoBehaviour
{
    // Constants for time conversion
    private const int HOURS_IN_DAY = 24;
    private const int MINUTES_IN_HOUR = 60;
    private const int SECONDS_IN_MINUTE = 60;
    private const int SECONDS_IN_HOUR = MINUTES_IN_HOUR * SECONDS_IN_MINUTE; // 3600 seconds in an hour
    private const int SECONDS_IN_DAY = HOURS_IN_DAY * SECONDS_IN_HOUR; // 86400 seconds in a day



    // The TMP Texts
    [SerializeField]
    GameObject TopClockRoot;
    [SerializeField]
    TextMeshProUGUI TopClockText;

    [SerializeField]
    GameObject LockScreenClockRoot;
    [SerializeField]
    TextMeshProUGUI LockScreenClockText;

    [SerializeField, Range(0, 86399)]
    private int m_CurrentTimeInSeconds;



    /// <summary>
    /// Current time in seconds. Ranges from 0 to 86399
    /// </summary>
    public int CurrentTimeInSeconds
    {
        get => m_CurrentTimeInSeconds;
        set
        {
            if (m_CurrentTimeInSeconds != value)
            {
                m_CurrentTimeInSeconds = value % SECONDS_IN_DAY; //number could exceed the max of 86400 in seconds, cycle it back to 0

                UpdateClockUI(m_CurrentTimeInSeconds);
            }
        }
    }


    void OnValidate()
    {
        UpdateClockUI(m_CurrentTimeInSeconds);
    }

    private void UpdateClockUI(int timeInSeconds)
    {
        int hours = timeInSeconds / SECONDS_IN_HOUR;
        int minutes = (timeInSeconds % SECONDS_IN_HOUR) / SECONDS_IN_MINUTE;

        // Format as two-digit numbers for hours and minutes
        TopClockText.text = $"{hours:00}:{minutes:00}";
        LockScreenClockText.text = $"{hours:00}:{minutes:00}";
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
