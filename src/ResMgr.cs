/*
 * Reference-counted record of one loaded resource: the asset, a pending callback and coroutine, a
 * deletion flag, and a count changed by AddRefCount and SubRefCount.
 */
using UnityEngine;
using UnityEngine.Events;

//资源信息基类
public abstract class ResInfoBase
{
    public int refCount;
}
//资源信息 数据
public class ResInfo<T> : ResInfoBase
{
    public T asset;
    public UnityAction<T> callBack;

    public Coroutine coroutine;
    //删除标识位
    public bool isDel;

    /// <summary>
    /// 引用计数+1
    /// </summary>
    public void AddRefCount()
    {
        refCount++;
    }

    /// <summary>
    /// 引用计数-1
    /// </summary>
    public void SubRefCount()
    {
        refCount--;
        // The count can go negative; that is logged as an error but not clamped.
        if (refCount < 0)
        {
            Debug.LogError("引用计数小于0了，请检查使用和卸载是否配对执行");
        }
    }
}
