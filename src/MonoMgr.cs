/*
 * Gives plain C# classes a frame update and a coroutine runner. The object is created on first
 * use and kept across scene loads; listeners added with AddUpdateListener run in its Update.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 公共Mono管理器：让不继承Mono的类也能帧更新、开启协程
/// </summary>
public class MonoMgr : SingletonAutoMono<MonoMgr>
{
    private event UnityAction updateEvent;

    /// <summary>
    /// 添加帧更新监听函数
    /// </summary>
    public void AddUpdateListener(UnityAction updateFun)
    {
        updateEvent += updateFun;
    }

    private void Update()
    {
        updateEvent?.Invoke();
    }
}
