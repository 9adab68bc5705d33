/*
 * Singleton that pre-creates inactive copies of prefabs, grouped by tag, and hands them out at a
 * given position and rotation.
 */
using System.Collections.Generic;
using UnityEngine;

public class PoolManager : MonoBehaviour
{
    [SerializeField] private Pool [] pools;
    public Dictionary<string, Queue<GameObject>> poolDictionary;
    public static PoolManager Instance;

    void Awake() 
    {
        if (Instance != null && Instance != this) { Destroy(this); return; }
        Instance = this;
    }

    void Start() 
    {
        poolDictionary = new Dictionary<string, Queue<GameObject>> ();
        
        foreach (Pool pool in pools) 
        {
            Queue<GameObject> objectPool = new ();
            for (int i = 0; i < pool.size; i++) 
            {
                GameObject obj = Instantiate(pool.prefab, pool.spawnPlace);
                obj.SetActive(false);
                objectPool.Enqueue(obj);
            }
            // Dictionary.Add throws on a repeated tag, so each Pool needs its own tag.
            poolDictionary.Add(pool.tag, objectPool);
        }
    }

    public GameObject SpawnFromPool(string tag, Vector3 position = default, Quaternion rotation = default) 
    {
        if (!poolDictionary.ContainsKey(tag)) 
        {
            Debug.LogWarning("Pool with tag: " + tag + " doesn't exist.");
            return null;
        }
        // Objects go straight back into the queue, so they are handed out in rotation: with size 3
        // the fourth call returns the first object again and moves it even if still in use. A pool
        // of size 0 makes Dequeue throw.
        GameObject objFromPool = poolDictionary[tag].Dequeue();

        objFromPool.SetActive(true);
        objFromPool.transform.position = position;
        objFromPool.transform.rotation = rotation;
        
        poolDictionary[tag].Enqueue(objFromPool);
        return objFromPool;
    }

    [System.Serializable]
    public class Pool {
        public string tag;
        public GameObject prefab;
        public Transform spawnPlace;
        public int size;
    }
}
