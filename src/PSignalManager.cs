/*
 * Shows a phone signal indicator for a strength from 0 to 4, switching between a no-signal object
 * and a bar sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[System.Serializable]
public class SignalIcon
{
    public Sprite OneBarImg;
    public Sprite TwoBarsImg;
    public Sprite ThreeBarsImg;
    public Sprite FullBarsImg;
}

public class PSignalManager : MonoBehaviour
{
    [SerializeField] private SignalIcon signalIconTextures;
    [SerializeField] private Image signalImageHolder;
    [SerializeField] private GameObject noSignalRoot;
    [SerializeField] private GameObject SignalRoot;

    [SerializeField, Range(0,4)] private int m_signalStrength = 4;
    public int SignalStrength { 
        get {
            return m_signalStrength;
        }

        set { 
            // The display is redrawn only when the value changes, so setting the same strength
            // does nothing.
            if (m_signalStrength != value)
            {
                m_signalStrength = value;
                UpdateSignalImage(m_signalStrength);
            }
        }
    }

    private void OnValidate()
    {
        // Runs when the inspector value changes, so the editor view follows m_signalStrength.
        UpdateSignalImage(m_signalStrength);
    }
    private void UpdateSignalImage(int Signal)
    {
        if (Signal == 0)
        {
            noSignalRoot.SetActive(true);
            SignalRoot.SetActive(false);
        }
        else
        {
            noSignalRoot.SetActive(false);
            SignalRoot.SetActive(true);
        }

        // Example: 2 picks the two-bar sprite, while 0 shows the no-signal object but still
        // assigns the full-bar sprite through the default arm. That arm also covers any value
        // outside 1 to 4, which the property can set because it has no range check.
        signalImageHolder.sprite = Signal switch
        {
            1 => signalIconTextures.OneBarImg,
            2 => signalIconTextures.TwoBarsImg,
            3 => signalIconTextures.ThreeBarsImg,
            4 => signalIconTextures.FullBarsImg,
            _ => signalIconTextures.FullBarsImg,
        };
    }

    private void Start()
    {
        
    }
    
    private void Update()
    {
        
    }
}
