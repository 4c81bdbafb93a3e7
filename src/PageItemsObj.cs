/*
 * ScriptableObject holding the list of app icons shown on one phone page.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "PageItemsObj", menuName = "Scriptable Objects/PageItemsObj")]
public class PageItemsObj : ScriptableObject
{
    [SerializeField] public List<InGameCellphoneAppIconObj> Apps;
}
