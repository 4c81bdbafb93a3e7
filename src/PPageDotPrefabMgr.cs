/*
 * Shows one page-indicator dot, switching its Image between the small and big sprites. Setting
 * IsBigDot at runtime and editing the field in the inspector both go through UpdateSprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class PPageDotPrefabMgr : MonoBehaviour
{
    [SerializeField]
    private bool m_isBigDot;

    [SerializeField]
    private Sprite SmallDotSprite;
    [SerializeField]
    private Sprite BigDotSprite;


    [SerializeField]
    private Image Img;
    void OnValidate()
    {
        UpdateSprite(m_isBigDot);
    }



    public bool IsBigDot
    {
        get { return m_isBigDot; }
        set
        {
            // Skips the sprite write when the value is unchanged.
            if (m_isBigDot != value)
            {
                m_isBigDot = value;
                UpdateSprite(m_isBigDot);
            }
        }
    }

    private void UpdateSprite(bool isBig)
    {
        Img.sprite = isBig ? BigDotSprite : SmallDotSprite;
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
