using UnityEngine;
using UnityEngine.UI;


public class PPageItemManager : MonoBehaviour
{
    [SerializeField]
    GameObject ItemsParent;

    [SerializeField]
    GameObject ItemPrefab;

    [SerializeField]
    PageItemsObj m_PageItems;

    public PageItemsObj PageItems
    {
        get { return m_PageItems; }
        set
        {
            m_PageItems = value;
            UpdateItems();
        }
    }

    public void DestroySelf(bool AutoDestroyChildren = true)
    {
        if (ItemsParent is not null)
            //Destroy children gameobjects if flag is set.
            if (AutoDestroyChildren)
            {
                foreach (Transform child in ItemsParent.transform)
                {
                    Destroy(child.gameObject);
                }
            }

        Destroy(gameObject);
    }


    //---call when the script is loaded or a value is changed in the inspector (Called in the editor only)
    void OnValidate()
    {
        if (!Application.isPlaying)
            UpdateItems();
    }


    void Awake()
    {
        //call when the script instance is being loaded
        if (Application.isPlaying)
            UpdateItems();
    }



    void UpdateItems()
    {
        if (m_PageItems != null && ItemsParent != null && ItemPrefab != null)
        {
            // Ensure the number of instantiated items matches the apps count
            if (ItemsParent.transform.childCount != m_PageItems.Apps.Count)
            {
                // Clear old items
                for (int i = ItemsParent.transform.childCount - 1; i >= 0; i--)
                {
                    if (!Application.isPlaying)
                        DestroyImmediate(ItemsParent.transform.GetChild(i).gameObject);
                    else
                        Destroy(ItemsParent.transform.GetChild(i).gameObject);
                }

                // Instantiate new items
                for (int i = 0; i < m_PageItems.Apps.Count; i++)
                {
                    GameObject newItem = Instantiate(ItemPrefab, ItemsParent.transform);
                    ApplyItemData(newItem, m_PageItems.Apps[i]);
                }
            }
            else
            {
                // Update existing items
                for (int i = 0; i < m_PageItems.Apps.Count; i++)
                {
                    GameObject item = ItemsParent.transform.GetChild(i).gameObject;
                    ApplyItemData(item, m_PageItems.Apps[i]);
                }
            }
        }
    }

    void ApplyItemData(GameObject item, InGameCellphoneAppIconObj data)
    {
        Image image = item.GetComponent<Image>();
        if (image != null)
            image.sprite = data.Icon;

        Button button = item.GetComponent<Button>();
        if (button != null)
        {
            button.onClick.RemoveAllListeners();
            string capturedAppName = data.AppName;  // Capture the app name locally to ensure the correct value is used in the lambda
            button.onClick.AddListener(() =>
            {
                InGameCellphoneSystem.instance.OnAppIconClicked(capturedAppName);
            });
        }


    }
}
