/*
 * Keeps a growing set of copies of one CallBackScript template under this object. GetPooledObject
 * reuses an inactive copy or makes a new one, and DestroyPooledObject only deactivates a copy,
 * returning it for reuse.
 */
using System.Collections.Generic;
using UnityEngine;

//pool of the floating coin messages (CallBackScript with a TextMesh child)
public class MessagePool : MonoBehaviour
{
    public static MessagePool Instance { get; private set; }

    public CallBackScript pooledObject;

    private List<CallBackScript> pooledObjects = new List<CallBackScript>();

    void Awake()
    {
        Instance = this;
    }

    public CallBackScript GetPooledObject()
    {
        CallBackScript obj = pooledObjects.Find(o => !o.gameObject.activeSelf);
        if (obj == null)
        {
            obj = Instantiate(pooledObject, transform);
            obj.gameObject.SetActive(false);
            pooledObjects.Add(obj);
        }
        // Whether reused or new, the copy is returned inactive, so the caller must activate it.
        return obj;
    }

    public void DestroyPooledObject(CallBackScript obj)
    {
        obj.gameObject.SetActive(false);
    }
}
