/*
 * Keeps GameObjects registered under integer keys and switches them so that at most one is active,
 * the one whose key is passed to enableGameObject.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class GameObjectsEnabler{
    private Dictionary<int, GameObject> gameobjectDict;
    

    public GameObjectsEnabler()
    {
        gameobjectDict = new Dictionary<int, GameObject>();
    }

    public void RemoveAll() {
        gameobjectDict.Clear();
    }

    /// <summary>
    /// A repeated key keeps the object registered first and only logs a warning.
    /// </summary>
    public void addGameObjectIfNotExits(int key, GameObject go)
    {
        if (!gameobjectDict.ContainsKey(key))
        {
            gameobjectDict.Add(key, go);
        }
        else 
        {
            Debug.LogWarning("GameObjectsEnabler - GameObject already added");
        }
    }

    /// <summary>
    /// Deactivates every registered object before activating the one under key, so an unknown key
    /// leaves all of them inactive.
    /// </summary>
    public void enableGameObject(int key)
    {
        foreach (KeyValuePair<int, GameObject> item in gameobjectDict)
        {
            item.Value.SetActive(false);
        }

        if (gameobjectDict.ContainsKey(key))
        {
            gameobjectDict[key].SetActive(true);
        }
    }
}
