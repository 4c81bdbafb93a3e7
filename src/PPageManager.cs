/*
 * Builds and scrolls the paged home screen of the in-game phone from a PagesObj asset. UpdatePages
 * fills a row of bottom app icons, one page object per PageItemsObj and one indicator dot per
 * page. It reuses existing children when their counts already match and rebuilds them otherwise.
 * It runs from OnValidate in the editor and from Awake in play mode. Paging moves SwipeTarget by
 * whole page widths from its starting position and keeps the dot for CurrentPage marked big.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PPageManager : MonoBehaviour
{
    [SerializeField] private GameObject DotsParent;
    [SerializeField] private GameObject DotPrefab;

    [SerializeField] private GameObject PagesParent;
    [SerializeField] private GameObject PagePrefab;
    [SerializeField] private PagesObj PagesContainer;

    [SerializeField] private GameObject StaticBottomAppsParent;
    [SerializeField] private PageItemsObj AppPageStaticBottomAppsObj;
    [SerializeField] private GameObject AppIconPrefab;

    [SerializeField] private RectTransform SwipeTarget;
    [SerializeField] private RectTransform PagePrefabRectTransform;
    private List<PPageDotPrefabMgr> DotsMgrs = new List<PPageDotPrefabMgr>();
    private Vector2 SwipeTargetDefaultPosition;
    private int CurrentPage = 0;

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.L))
        {
            SwipeLeft();
        }
        else if (Input.GetKeyDown(KeyCode.R))
            SwipeRight();
    }

    private void OnValidate()
    {
        if(!Application.isPlaying) UpdatePages();
    }
    private void Awake()
    {
        // Recorded before any paging, so every GoToPage offset is measured from the start
        // position.
        SwipeTargetDefaultPosition = SwipeTarget.anchoredPosition;
        if (Application.isPlaying) UpdatePages();
        // When UpdatePages reused existing dots, DotsMgrs was left empty, so the dot managers are
        // collected from the children here.
        if (DotsMgrs.Count == 0)
            DotsMgrs = DotsParent.GetComponentsInChildren<PPageDotPrefabMgr>().ToList();
        if (DotsMgrs.Count > 0) DotsMgrs[0].IsBigDot = true;
        for (var i = 1; i < DotsMgrs.Count; i++) DotsMgrs[i].IsBigDot = false;
    }
    private void ApplyAppItemData(GameObject item, InGameCellphoneAppIconObj data)
    {
        var img = item.GetComponent<Image>();
        if (img != null)
            img.sprite = data.Icon;
            
        var btn = item.GetComponent<Button>();
        if (btn != null)
        {
            // Clearing first stops a reused icon from picking up an extra handler on each update.
            btn.onClick.RemoveAllListeners();
            // The name is copied into a local, so the click handler uses the name as it is now
            // rather than reading the data object later.
            var appName = data.AppName;
            btn.onClick.AddListener(() =>
            {
                InGameCellphoneSystem.instance.OnAppIconClicked(appName);
            });
        }
    }
    private void UpdatePages()
    {
        if (PagesContainer == null || PagesContainer.PagesItems == null) return;

        if (StaticBottomAppsParent.transform.childCount == AppPageStaticBottomAppsObj.Apps.Count)
        {
            for (int i = 0; i < AppPageStaticBottomAppsObj.Apps.Count; i++)
            {
                GameObject iconObj = StaticBottomAppsParent.transform.GetChild(i).gameObject;
                ApplyAppItemData(iconObj, AppPageStaticBottomAppsObj.Apps[i]);
            }
        }
        else
        {
            // The children are copied to a list before destroying, so the loop does not enumerate
            // a hierarchy that is changing; edit mode needs DestroyImmediate, while play mode uses
            // Destroy, which removes them at the end of the frame.
            foreach (Transform child in StaticBottomAppsParent.transform.Cast<Transform>().ToList())
                if(!Application.isPlaying)
                    DestroyImmediate(child.gameObject);
                else
                    Destroy(child.gameObject);
            foreach (var AppObj in AppPageStaticBottomAppsObj.Apps)
            {
                GameObject item = Instantiate(AppIconPrefab, StaticBottomAppsParent.transform);
                ApplyAppItemData(item, AppObj);
            }
        }
        
        // Pages and dots are reused only when both counts equal the asset's page count; otherwise
        // both are rebuilt together so that each page has exactly one dot.
        if (PagesParent.transform.childCount == PagesContainer.PagesItems.Count && DotsParent.transform.childCount == PagesContainer.PagesItems.Count)
        {
            for (int i = 0; i < PagesContainer.PagesItems.Count; i++)
            {
                var pageHolderMgr = PagesParent.transform.GetChild(i).GetComponent<PPageItemManager>();
                pageHolderMgr.PageItems = PagesContainer.PagesItems[i];
            }
        }
        else
        {
            foreach (Transform child in DotsParent.transform.Cast<Transform>().ToList())
                if(!Application.isPlaying)
                    DestroyImmediate(child.gameObject);
                else
                    Destroy(child.gameObject);
            foreach (Transform child in PagesParent.transform.Cast<Transform>().ToList())
                if(!Application.isPlaying)
                    DestroyImmediate(child.gameObject);
                else
                    Destroy(child.gameObject);

            DotsMgrs.Clear();

            // The dot row is hidden when there are no pages.
            DotsParent.SetActive(PagesContainer.PagesItems.Count > 0);
            for (int i = 0; i < PagesContainer.PagesItems.Count; i++)
                {
                    GameObject dotObj = Instantiate(DotPrefab, DotsParent.transform);
                    DotsMgrs.Add(dotObj.GetComponent<PPageDotPrefabMgr>());
                }
            
            if (DotsMgrs.Count > 0) DotsMgrs[0].IsBigDot = true;
            for (int i = 1; i < DotsMgrs.Count; i++) DotsMgrs[i].IsBigDot = false;

            foreach (var item in PagesContainer.PagesItems)
            {
                GameObject pageObj = Instantiate(PagePrefab, PagesParent.transform);
                var pageHolderMgr = pageObj.GetComponent<PPageItemManager>();
                pageHolderMgr.PageItems = item;
            }
        }
    }
    public void GoToPage(int pageIndex)
    {
        // Out-of-range indices throw instead of being clamped; SwipeLeft and SwipeRight check the
        // bounds before calling.
        if (pageIndex < 0 || pageIndex >= PagesContainer.PagesItems.Count) throw new InvalidOperationException();
        DotsMgrs[CurrentPage].IsBigDot = false;
        CurrentPage = pageIndex;
        DotsMgrs[CurrentPage].IsBigDot = true;

        var itemWidth = PagePrefabRectTransform.rect.width;
        // Example: with a page width of 800 and pageIndex 2, the target is the start position
        // moved 1600 units left, reached over 0.25 seconds with an OutCubic ease.
        var targetPosition = SwipeTargetDefaultPosition + Vector2.left * itemWidth * pageIndex;
        SwipeTarget.DOAnchorPos(targetPosition, 0.25f).SetEase(Ease.OutCubic);
    }
    public void SwipeLeft()
    {
        // Moves to the next page, as the content slides left; on the last page nothing happens.
        if(CurrentPage+1 < PagesContainer.PagesItems.Count)
            GoToPage(CurrentPage+1);
    }
    public void SwipeRight()
    {
        // On the first page nothing happens.
        if(CurrentPage-1 >= 0)
            GoToPage(CurrentPage-1);
    }
    public void ButtonClicked(string text)
    {
        Debug.Log("Clicked " + text);
    }
}
