// Stand-in for the TrashMan plug-in (object pools): a bin of inactive copies per prefab, kept under
// a container object.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pools copies of prefabs. spawn reuses the last inactive copy in a prefab's bin or instantiates a
/// new one. despawn deactivates a copy the pool made and returns it to the shared container, and
/// destroys anything the pool never made. After a scene load, the container is rebuilt and dead
/// copies are pruned.
/// </summary>
public class TrashManRecycleBin
{
    public GameObject prefab;
    public int instancesToPreallocate = 1;
    /// <summary>
    /// Nothing in this stub reads this flag, so extra inactive copies are never culled, unlike
    /// TrashMan, which culls excess instances when it is set.
    /// </summary>
    public bool cullExcessPrefabs;
    internal readonly List<GameObject> inactive = new List<GameObject>();
}

public static class TrashMan
{
    private static readonly Dictionary<GameObject, TrashManRecycleBin> binOfPrefab = new Dictionary<GameObject, TrashManRecycleBin>(ReferenceEqualityComparer.Instance);
    private static readonly Dictionary<GameObject, TrashManRecycleBin> binOfCopy = new Dictionary<GameObject, TrashManRecycleBin>(ReferenceEqualityComparer.Instance);
    private static TrashManContainer container;

    public static void manageRecycleBin(TrashManRecycleBin recycleBin)
    {
        TrashManRecycleBin bin = Bin(recycleBin.prefab, recycleBin);
        while (bin.inactive.Count < recycleBin.instancesToPreallocate)
        {
            GameObject copy = NewCopy(bin);
            copy.SetActive(false);
            bin.inactive.Add(copy);
        }
    }

    public static GameObject spawn(GameObject prefab, Vector3 position = default(Vector3), Quaternion rotation = default(Quaternion), Transform parent = null)
    {
        TrashManRecycleBin bin = Bin(prefab, null);
        GameObject go = null;
        while (go == null && bin.inactive.Count > 0)
        {
            go = bin.inactive[bin.inactive.Count - 1];
            bin.inactive.RemoveAt(bin.inactive.Count - 1);
        }
        if (go == null)
        {
            go = NewCopy(bin);
        }
        go.transform.SetParent(parent, false);
        go.transform.position = position;
        // Unity reads the all-zero default(Quaternion) that callers pass as no rotation.
        go.transform.rotation = rotation.Equals(default(Quaternion)) ? Quaternion.identity : rotation;
        go.SetActive(true);
        return go;
    }

    public static void despawn(GameObject go)
    {
        if (go == null)
        {
            return;
        }
        TrashManRecycleBin bin;
        if (!binOfCopy.TryGetValue(go, out bin))
        {
            Object.Destroy(go);
            return;
        }
        go.SetActive(false);
        go.transform.SetParent(Container().transform, false);
        if (!bin.inactive.Contains(go))
        {
            bin.inactive.Add(go);
        }
    }

    public static void despawnAfterDelay(GameObject go, float delay)
    {
        Container().StartCoroutine(DespawnLater(go, delay));
    }

    public static int InactiveCount(GameObject prefab)
    {
        TrashManRecycleBin bin;
        return binOfPrefab.TryGetValue(prefab, out bin) ? bin.inactive.FindAll(go => go != null).Count : 0;
    }

    private static IEnumerator DespawnLater(GameObject go, float delay)
    {
        yield return new WaitForSeconds(delay);
        despawn(go);
    }

    private static TrashManRecycleBin Bin(GameObject prefab, TrashManRecycleBin recycleBin)
    {
        TrashManRecycleBin bin;
        if (!binOfPrefab.TryGetValue(prefab, out bin))
        {
            bin = recycleBin ?? new TrashManRecycleBin { prefab = prefab, instancesToPreallocate = 0 };
            binOfPrefab.Add(prefab, bin);
        }
        return bin;
    }

    private static GameObject NewCopy(TrashManRecycleBin bin)
    {
        GameObject copy = Object.Instantiate(bin.prefab, Container().transform);
        binOfCopy.Add(copy, bin);
        return copy;
    }

    private static TrashManContainer Container()
    {
        if (container == null)
        {
            // A scene load destroyed the old container and every copy inside it.
            container = new GameObject("TrashMan").AddComponent<TrashManContainer>();
            foreach (GameObject copy in new List<GameObject>(binOfCopy.Keys))
            {
                if (copy == null)
                {
                    binOfCopy.Remove(copy);
                }
            }
            foreach (TrashManRecycleBin bin in binOfPrefab.Values)
            {
                bin.inactive.RemoveAll(go => go == null);
            }
        }
        return container;
    }
}

public class TrashManContainer : MonoBehaviour
{
}
