/*
 * PoolObject<T> keeps idle pooled objects in a first-in first-out queue. The PoolObj component
 * carries a maxNum value.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//缓存池中对象基类
public abstract class PoolObjectBase { }
//缓存池数据结构类
public class PoolObject<T> : PoolObjectBase where T : class
{
    public Queue<T> poolObjs = new Queue<T>();
}

public class PoolObj: MonoBehaviour
{
    public int maxNum;
}

/// <summary>
/// 缓存池管理器：按名字（Resources路径）存放闲置对象
/// </summary>
public class PoolMgr : BaseManager<PoolMgr>
{
    private Dictionary<string, PoolObject<GameObject>> poolDic = new Dictionary<string, PoolObject<GameObject>>();

    private PoolMgr() { }

    /// <summary>
    /// 取对象：有闲置的就复用，没有就从Resources中实例化，名字即路径
    /// </summary>
    public GameObject GetObj(string name)
    {
        if (poolDic.TryGetValue(name, out PoolObject<GameObject> pool))
        {
            while (pool.poolObjs.Count > 0)
            {
                GameObject idle = pool.poolObjs.Dequeue();
                //已被销毁的（比如切换场景时）跳过
                if (idle == null)
                    continue;
                idle.SetActive(true);
                return idle;
            }
        }

        GameObject obj = Object.Instantiate(ResMgr.Instance.Load<GameObject>(name));
        obj.name = name;
        return obj;
    }

    /// <summary>
    /// 放回对象：失活后按名字存起来；带PoolObj且闲置数已达maxNum时直接销毁
    /// </summary>
    public void PushObj(GameObject obj)
    {
        if (obj == null)
            return;

        if (!poolDic.TryGetValue(obj.name, out PoolObject<GameObject> pool))
        {
            pool = new PoolObject<GameObject>();
            poolDic.Add(obj.name, pool);
        }
        //同一个对象不重复入池
        if (pool.poolObjs.Contains(obj))
            return;

        PoolObj poolObj = obj.GetComponent<PoolObj>();
        if (poolObj != null)
        {
            int idleNum = 0;
            foreach (GameObject item in pool.poolObjs)
            {
                if (item != null)
                    ++idleNum;
            }
            if (idleNum >= poolObj.maxNum)
            {
                Object.Destroy(obj);
                return;
            }
        }

        obj.SetActive(false);
        pool.poolObjs.Enqueue(obj);
    }

    /// <summary>
    /// 清空缓存池：销毁所有闲置对象（一般在切换场景前调用）
    /// </summary>
    public void ClearPool()
    {
        foreach (PoolObject<GameObject> pool in poolDic.Values)
        {
            foreach (GameObject obj in pool.poolObjs)
            {
                if (obj != null)
                    Object.Destroy(obj);
            }
        }
        poolDic.Clear();
    }
}
