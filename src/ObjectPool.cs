/*
 * Holds idle copies of one prefab in a list used first in, first out. Initialize pre-creates
 * poolCount copies. PopFromPool takes from the front and creates a new copy when the list is
 * empty, and PushToPool deactivates an item and appends it. prefab and poolItemName must be set
 * before Initialize.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using Dreamteck.Splines;

public class ObjectPool : MonoBehaviour
{
    // 오브젝트 테이블
    private List<GameObject> poolList = new List<GameObject>();
    public GameObject prefab;

    public int poolCount;
    public string poolItemName = string.Empty;

    
    public void Initialize(Transform parent = null)
    {
        for (int i = 0; i < poolCount; i++)
        {
            poolList.Add(CreateItem(parent));
        }

        // When usePreShow is set, new items keep the prefab's active state for 0.1 s, and then a
        // DOTween callback deactivates every item in the pool; otherwise they stay as
        // instantiated.
        if (ObjectManager.usePreShow == true)
        {
            Sequence seq = DOTween.Sequence();
            seq.AppendInterval(0.1f).AppendCallback(delegate () 
            {
                for (int i= 0; i < poolList.Count; ++i)
                    poolList[i].SetActive(false);
            });
        }
    }

    public void PushToPool(GameObject item, Transform parent = null)
    {
        if (parent != null)
            item.transform.SetParent(parent);
        else
            item.transform.SetParent(transform);
        item.SetActive(false);
        poolList.Add(item);
    }

    /// <summary>
    /// The popped item is neither activated nor reparented; parent is used only when a new item has
    /// to be created.
    /// </summary>
    public GameObject PopFromPool(Transform parent = null)
    {
        if (this.poolList.Count == 0)
        {
            this.poolList.Add(this.CreateItem(parent));
        }
        GameObject item = this.poolList[0];
        this.poolList.RemoveAt(0);
        return item;
    }

    /// <summary>
    /// Any SplinePositioner on the copy is destroyed, so pooled items carry none of that component.
    /// </summary>
    GameObject CreateItem(Transform parent = null)
    {
        GameObject obj = Instantiate(prefab);
        obj.name = poolItemName;
        obj.transform.SetParent(parent);
        obj.transform.localPosition = new Vector3(-1000, 0, 0);

        SplinePositioner pos = obj.GetComponent<SplinePositioner>();
        if (pos != null)
        {
            Destroy(pos);
        }
        return obj;
    }

    public void HideAll()
    {
        for (int i = 0; i < poolList.Count; ++i)
        {
            poolList[i].SetActive(false);
        }
    }
}
