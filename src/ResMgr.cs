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

/// <summary>
/// 资源加载管理器：封装Resources的同步与异步加载，按路径和类型缓存
/// </summary>
public class ResMgr : BaseManager<ResMgr>
{
    //键为 路径_类型名
    private System.Collections.Generic.Dictionary<string, ResInfoBase> resDic = new System.Collections.Generic.Dictionary<string, ResInfoBase>();

    private ResMgr() { }

    /// <summary>
    /// 同步加载；若该资源正在异步加载，则停止协程改为同步加载，并通知等待中的回调
    /// </summary>
    public T Load<T>(string path) where T : Object
    {
        string resName = path + "_" + typeof(T).Name;
        ResInfo<T> info;
        if (resDic.TryGetValue(resName, out ResInfoBase infoBase))
        {
            info = infoBase as ResInfo<T>;
            info.AddRefCount();
            if (info.asset == null)
            {
                //还在异步加载中
                if (info.coroutine != null)
                {
                    MonoMgr.Instance.StopCoroutine(info.coroutine);
                    info.coroutine = null;
                }
                info.asset = Resources.Load<T>(path);
                UnityAction<T> callBack = info.callBack;
                info.callBack = null;
                callBack?.Invoke(info.asset);
            }
            return info.asset;
        }

        info = new ResInfo<T>();
        info.AddRefCount();
        info.asset = Resources.Load<T>(path);
        resDic.Add(resName, info);
        return info.asset;
    }

    /// <summary>
    /// 异步加载：已加载完的立即回调，正在加载的等加载结束一起回调
    /// </summary>
    public void LoadAsync<T>(string path, UnityAction<T> callBack) where T : Object
    {
        string resName = path + "_" + typeof(T).Name;
        ResInfo<T> info;
        if (resDic.TryGetValue(resName, out ResInfoBase infoBase))
        {
            info = infoBase as ResInfo<T>;
            info.AddRefCount();
            if (info.asset == null && info.coroutine != null)
                info.callBack += callBack; //还在加载中，记录回调
            else
                callBack?.Invoke(info.asset);
            return;
        }

        info = new ResInfo<T>();
        info.AddRefCount();
        info.callBack += callBack;
        resDic.Add(resName, info);
        info.coroutine = MonoMgr.Instance.StartCoroutine(ReallyLoadAsync<T>(path, info));
    }

    private System.Collections.IEnumerator ReallyLoadAsync<T>(string path, ResInfo<T> info) where T : Object
    {
        ResourceRequest rq = Resources.LoadAsync<T>(path);
        yield return rq;
        info.asset = rq.asset as T;
        info.coroutine = null;
        //先取出再清空，回调中再次加载同一资源时不会重复调用
        UnityAction<T> callBack = info.callBack;
        info.callBack = null;
        callBack?.Invoke(info.asset);
    }
}
