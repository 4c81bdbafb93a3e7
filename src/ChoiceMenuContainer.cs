/*
 * Choice menu references set in the Inspector: the panel, the list parent and two item prefabs,
 * with the arrow prefab used for the first choice.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class ChoiceMenuContainer
{
    public GameObject root;
    public GameObject choiceList;
    public GameObject choiceItemPrefab_Normal;
    public GameObject choiceItemPrefab_Arrow;


    void Start()
    {

    }

    void Update()
    {

    }


}
