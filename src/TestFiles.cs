/*
 * Logs each line that FileManager.ReadTextAsset returns for the assigned text asset, from a
 * coroutine started in Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestFiles : MonoBehaviour
{
    [SerializeField] TextAsset fileName;

    void Start() => StartCoroutine(Run());

    IEnumerator Run()
    {
        var lines = FileManager.ReadTextAsset(fileName);

        foreach (var l in lines) Debug.Log(l);

        yield return null;
    }
}
