/*
 * ScriptableObject listing the phone's pages, one PageItemsObj per page.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "PageObj", menuName = "Scriptable Objects/PageObj")]
public class PagesObj : ScriptableObject
{
    public List<PageItemsObj> PagesItems;
}
