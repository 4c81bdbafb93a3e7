/*
 * Declares StaticData as an empty class with no members.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class StaticData
{
}
