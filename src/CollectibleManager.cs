/*
 * Gives each collectible an ID equal to its child index in Awake and records pickups. Each ID goes
 * to SaveSystem, which adds it to the save data and writes the file.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class CollectibleManager : MonoBehaviour
{
    List<GameObject> collectibles = new List<GameObject>();

    public static CollectibleManager Instance { get; private set; }

    private void Awake()
    {
        Instance = this;

        foreach (Transform t in transform)
            collectibles.Add(t.gameObject);
    }

    List<Collectible> allCollectibles = new List<Collectible>();

    List<Collectible> collectedItems = new List<Collectible>();

    private void Start()
    {
        allCollectibles = GetComponentsInChildren<Collectible>().ToList();
    }

    public void AddCollected(Collectible col)
    {
        collectedItems.Add(col);

        SaveSystem.GetCollectible(GetID(col.gameObject));
    }

    public GameObject GetFromId(int id)
    {
        // Throws when id is outside the child count.
        return collectibles[id];
    }

    public int GetID(GameObject col)
    {
        if (collectibles.Contains(col))
        {
            for (int i = 0; i < collectibles.Count; i++)
            {
                if (collectibles[i] == col)
                {
                    return i;
                }
            }
        }
        // A GameObject that is not among the children also returns 0, the first collectible's ID.
        return 0;
    }
}
