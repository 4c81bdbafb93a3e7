using UnityEngine;
using UnityEngine.UI;

public class InGamePhoneBatteryMgr : MonoBehaviour
{
    [SerializeField]
    private Slider BatterySlider;
    [SerializeField]
    private Image BatteryFillImage;

    [SerializeField]
    private Color BatteryHighColor = new Color32(113, 161, 85, 255);
    [SerializeField]
    private Color BatteryLowColor = new Color32(224, 153, 61, 255);
    [SerializeField]
    private Color BatteryVeryLowColor = new Color32(191, 63, 62, 255);


    /// <summary>
    /// Battery Level.
    /// </summary>
    public float BatteryLevel
    {
        get => m_BatteryLevel;
        set
        {
            if(m_BatteryLevel != value)
            {
                m_BatteryLevel = value;
                UpdateBatteryMaterial(m_BatteryLevel);
            }
        }
    }


    [SerializeField, Range(0.0f, 1.0f)]
    private float m_BatteryLevel;

    //Only called at edit-time when a value is modified
    void OnValidate()
    {
        UpdateBatteryMaterial(m_BatteryLevel);
    }

    private void UpdateBatteryMaterial(float level)
    {
        BatterySlider.value = level;

        //Update the Battery Image color
        if (level * 100 > 26)
            BatteryFillImage.color = BatteryHighColor; // Normal level
        else if (level * 100 > 16)
            BatteryFillImage.color = BatteryLowColor;  //Low level
        else
            BatteryFillImage.color = BatteryVeryLowColor; //Very low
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
