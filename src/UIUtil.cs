/*
 * Static helpers that find the scene's "MainPanel" object and its PanelSwitch, and tear down lists
 * of row objects.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIUtil {

    public static GameObject GetMainPanel() {
        return GameObject.Find("MainPanel");
    }

    public static PanelSwitch GetMainPanelSwitch() {
        return UIUtil.GetMainPanel().GetComponent<PanelSwitch>();

    }

    /// <summary>
    /// Destroys each row and then empties the list so it can be refilled; a null list is ignored.
    /// </summary>
    public static void DestroyRows(List<GameObject> rows)
    {
        if(rows != null && rows.Count > 0)
        {
            foreach(GameObject go in rows)
            {
                GameObject.Destroy(go);
            }
        }
        if (rows != null)
        {
            rows.Clear();
        }
    }

}
