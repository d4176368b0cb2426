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
