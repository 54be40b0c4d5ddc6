using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//pool of the hit effects shown where an enemy is hit
public class TapObjectPool : MonoBehaviour
{
    public static TapObjectPool Instance { get; private set; }

    public GameObject pooledObject;
    public GameObject multikillObject;
    //how long a hit effect stays before it goes back to the pool
    [SerializeField]
    private float lifeTime = 0.5f;

    private List<GameObject> pooledObjects = new List<GameObject>();

    void Awake()
    {
        Instance = this;
    }

    public GameObject GetPooledObject()
    {
        GameObject obj = pooledObjects.Find(o => !o.activeSelf);
        if (obj == null)
        {
            obj = Instantiate(pooledObject, transform);
            obj.SetActive(false);
            pooledObjects.Add(obj);
        }
        StartCoroutine(Release(obj));
        return obj;
    }

    IEnumerator Release(GameObject obj)
    {
        yield return new WaitForSeconds(lifeTime);
        DestroyPooledObject(obj);
    }

    public void DestroyPooledObject(GameObject obj)
    {
        obj.SetActive(false);
    }
}
