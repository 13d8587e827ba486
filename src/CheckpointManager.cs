/*
 * Numbers checkpoints by their order as children of this object, captured once in Awake, and maps
 * between those indexes and the objects.
 */
using System.Collections.Generic;
using UnityEngine;

public class CheckpointManager : MonoBehaviour
{
    List<GameObject> checkpoints = new List<GameObject>();

    public static CheckpointManager Instance { get; private set; }

    private void Awake()
    {
        Instance = this;

        foreach (Transform t in transform)
            checkpoints.Add(t.gameObject);
    }

    public GameObject GetFromId(int id)
    {
        // Throws when id is outside the child count.
        return checkpoints[id];
    }

    public int GetID(GameObject checkpoint)
    {
        if (checkpoints.Contains(checkpoint))
        {
            for (int i = 0; i < checkpoints.Count; i++)
            {
                if (checkpoints[i] == checkpoint)
                {
                    return i;
                }
            }
        }
        // An object that is not one of the children also yields 0, the same as the first
        // checkpoint.
        return 0;
    }
}
