/*
 * Shows the Section1 object for 8 seconds, then Section2 for 8 seconds, then loads the scene named
 * in nextLevel asynchronously.
 */
using UnityEngine;
using System.Collections;

public class TutorialManager : MonoBehaviour
{
    public string nextLevel;
    GameObject[] sections = new GameObject[2];

    // Use this for initialization
    void Start()
    {
        // GameObject.Find only finds active objects, so both must be active and named exactly so
        // at Start.
        sections[0] = GameObject.Find("Section1");
        sections[1] = GameObject.Find("Section2");

        sections[1].SetActive(false);

        StartCoroutine(Tutorial());
    }

    IEnumerator Tutorial()
    {
        yield return new WaitForSeconds(8);

        sections[0].SetActive(false);
        sections[1].SetActive(true);

        yield return new WaitForSeconds(8);

        Application.LoadLevelAsync(nextLevel);
    }
}
