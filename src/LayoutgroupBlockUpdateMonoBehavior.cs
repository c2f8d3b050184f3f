/*
 * Keeps a VerticalLayoutGroup running for a limited number of frames and then disables it. With
 * MAX_UPDATE at 60, the counter climbs from 0 to 61, and the next frame clears updateEnable and
 * turns the group off.
 */
using UnityEngine;
using UnityEngine.UI;

public class LayoutgroupBlockUpdateMonoBehavior : MonoBehaviour
{
    public int update;

    public VerticalLayoutGroup verticalLayoutGroup;

    public bool updateEnable = true; 

    public int MAX_UPDATE = 60;

    // Update is called once per frame
    void Update()
    {
        if (update <= MAX_UPDATE)
        {
            update++;
        }
        else
        {
            updateEnable = false;
        }
        if (!updateEnable && verticalLayoutGroup.enabled)
        {
            verticalLayoutGroup.enabled = false;
        }

    }
}
