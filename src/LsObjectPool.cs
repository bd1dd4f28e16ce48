/*
 * Keeps pools of inactive GameObject instances for every prefab in a Resources folder, keyed by
 * prefab name. Start loads the prefabs, makes one instance of each and starts a cleanup that runs
 * once a second. Take hands out a free instance or creates one, and Return puts it back, inactive,
 * under its type's root object. Free instances sit in dicObject and handed-out ones in
 * dicObjectActive, so Return(GameObject) works only for objects that came from Take. The
 * LsObjectLastAccessTime stamp on each instance is refreshed on return and used by the cleanup to
 * destroy spares that have been idle a long time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LsObjectPool : MonoBehaviour
{
    private const string prefabPath = "Prefab";

    Dictionary<string, GameObject> dicPrefab = new Dictionary<string, GameObject>();
    /// <summary>
    /// One empty child of the pool for each type, used as the parent of that type's instances.
    /// </summary>
    Dictionary<string, GameObject> dicTypeRoot = new Dictionary<string, GameObject>();
    /// <summary>
    /// Free, inactive instances for each type. dicObjectActive holds the instances that Take has
    /// handed out.
    /// </summary>
    Dictionary<string, List<GameObject>> dicObject = new Dictionary<string, List<GameObject>>();
    Dictionary<string, List<GameObject>> dicObjectActive = new Dictionary<string, List<GameObject>>();

    public static LsObjectPool Static;
    void Awake()
    {
        Static = this;
    }

    void Start()
    {
        Load();
        StartCoroutine("CoroutineManagePool");
    }

    void OnDestroy()
    {
        Static = null;
    }

    void Update()
    {
    }

    IEnumerator CoroutineManagePool()
    {
        while (true)
        {
            foreach (List<GameObject> listObject in dicObject.Values)
            {
                foreach (GameObject pooledObject in listObject)
                {
                    LsObjectLastAccessTime accessTime = pooledObject.GetComponent<LsObjectLastAccessTime>();
                    // Destroys a free instance that has been idle for more than 180 real seconds,
                    // but never the last one in its list. The break leaves the inner loop right
                    // after the list changes, because continuing the foreach after Remove would
                    // throw. As a result, at most one instance per type is destroyed each second.
                    if (accessTime && pooledObject.activeSelf == false && listObject.Count > 1 && Time.realtimeSinceStartup - accessTime.lastAccessTime > 180)
                    {
                        listObject.Remove(pooledObject);
                        GameObject.Destroy(pooledObject);
                        break;
                    }
                }
            }

            yield return new WaitForSeconds(1);
        }
    }

    void Load()
    {
        List<string> listPrefabName = new List<string>();
        GameObject[] arrayPrefab = Resources.LoadAll<GameObject>(prefabPath);
        foreach (GameObject prefab in arrayPrefab)
        {
            // Uses Dictionary.Add, so two prefabs with the same name throw.
            dicPrefab.Add(prefab.name, prefab);
            listPrefabName.Add(prefab.name);
        }

        foreach (string prefabName in listPrefabName)
        {
            Alloc(1, prefabName);
        }

        StartCoroutine("CoroutinePreload");
    }

    IEnumerator CoroutinePreload()
    {
        foreach (string prefabName in dicObject.Keys)
        {
            foreach (GameObject spawn in dicObject[prefabName])
            {
                // Instances of crash_piece are activated far outside the view for one frame,
                // and then every active pooled instance is switched off again.
                if (prefabName == "crash_piece")
                {
                    spawn.SetActive(true);
                    spawn.transform.localPosition = new Vector3(-100000, -100000, -100000);
                }
            }
        }

        yield return null;

        foreach (string prefabName in dicObject.Keys)
        {
            foreach (GameObject spawn in dicObject[prefabName])
            {
                if (spawn.activeSelf)
                {
                    spawn.SetActive(false);
                }
            }
        }
    }

    private void AdjustRendererSetting(GameObject inTarget)
    {
        Renderer[] listRenderer = inTarget.GetComponentsInChildren<Renderer>();
        foreach (Renderer renderer in listRenderer)
        {
            renderer.useLightProbes = false;
        }
    }

    public void Alloc(int inSize, string inType)
    {
        // The first use of a type creates its free and active lists and its root object under the
        // pool.
        if (dicObject.ContainsKey(inType) == false)
        {
            dicObject.Add(inType, new List<GameObject>());
            dicObjectActive.Add(inType, new List<GameObject>());

            GameObject typeRoot = new GameObject(inType);
            typeRoot.transform.parent = this.transform;
            dicTypeRoot[inType] = typeRoot;
        }

        List<GameObject> list = dicObject[inType];
        for (int i = 0; i < inSize; ++i)
        {
            GameObject obj = GameObject.Instantiate(dicPrefab[inType]);
            list.Add(obj);

            obj.AddComponent<LsObjectLastAccessTime>();

            obj.SetActive(false);
            obj.transform.SetParent(dicTypeRoot[inType].transform);

            AdjustRendererSetting(obj);
        }
    }

    public bool IsTherePrefab(string prefabName)
    {
        return dicPrefab.ContainsKey(prefabName);
    }

    /// <summary>
    /// Returns an inactive instance and records it as handed out, so the caller must activate and
    /// position it. The first free instance is reused; if there is none, a new one is made.
    /// </summary>
    public GameObject Take(string inType)
    {
        if (dicObject.ContainsKey(inType) == false)
        {
            Alloc(1, inType);
        }

        List<GameObject> list = dicObject[inType];

        GameObject obj = null;
        if (list.Count > 0)
        {
            obj = list[0];
            list.Remove(obj);
        }
        else
        {
            if (dicPrefab.ContainsKey(inType) == false)
            {
                Debug.LogError("LsObjectPool.Take - " + inType);
            }
            obj = GameObject.Instantiate(dicPrefab[inType]);

            obj.AddComponent<LsObjectLastAccessTime>();

            obj.SetActive(false);
            obj.transform.SetParent(dicTypeRoot[inType].transform);

            AdjustRendererSetting(obj);
        }

        dicObjectActive[inType].Add(obj);

        return obj;
    }

    /// <summary>
    /// Adds the object to inType's free list unless it is already there, deactivates it, refreshes
    /// its access time and moves it under the type root, keeping its local transform values. It
    /// does not touch dicObjectActive.
    /// </summary>
    public void Return(GameObject inObject, string inType)
    {
        List<GameObject> list = dicObject[inType];

        if (list.Contains(inObject) == false)
        {
            if (inObject.activeSelf == true)
            {
                inObject.SetActive(false);
            }

            list.Add(inObject);

            LsObjectLastAccessTime accessTime = inObject.GetComponent<LsObjectLastAccessTime>();
            if (accessTime)
            {
                accessTime.lastAccessTime = Time.realtimeSinceStartup;
            }

            if (dicTypeRoot.ContainsKey(inType))
            {
                inObject.transform.SetParent(dicTypeRoot[inType].transform, false);
            }
        }
    }

    /// <summary>
    /// Finds the type that handed the object out, returns it to that pool and removes it from that
    /// type's active list. An object that is not in any active list is ignored.
    /// </summary>
    public void Return(GameObject inObject)
    {
        foreach (string type in dicObjectActive.Keys) 
        {
            if (dicObjectActive[type].Contains(inObject))
            {
                Return(inObject, type);
                dicObjectActive[type].Remove(inObject);
                return;
            }
        }
    }

    /// <summary>
    /// Drops the type's free and active lists and destroys the type root, which also destroys the
    /// instances parented to it, so the type's next Alloc or Take makes a new root.
    /// </summary>
    public void Clear(string inType)
    {
        dicObject.Remove(inType);
        dicObjectActive.Remove(inType);
        GameObject.Destroy(dicTypeRoot[inType]);
        dicTypeRoot.Remove(inType);
    }

    /// <summary>
    /// Reloads only the prefab table, and existing instances and pools stay as they are.
    /// </summary>
    public void RefreshPrefab()
    {
        dicPrefab.Clear();
        GameObject[] arrayPrefab = Resources.LoadAll<GameObject>(prefabPath);
        foreach (GameObject prefab in arrayPrefab)
        {
            dicPrefab.Add(prefab.name, prefab);
        }
    }
}
