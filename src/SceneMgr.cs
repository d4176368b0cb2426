/*
 * Loads scenes for the whole game through the lazily created singleton, either in one call or over
 * several frames on MonoMgr's coroutine runner. The asynchronous path broadcasts progress through
 * EventCenter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

/// <summary>
/// 场景切换时管理器
/// </summary>
public class SceneMgr : BaseManager<SceneMgr>
{
    private SceneMgr() { }

    /// <summary>
    /// 同步加载场景
    /// </summary>
    /// <param name="sceneName"></param>
    /// <param name="callback">加载完场景之后想做的事</param>
    public void LoadScene(string sceneName, UnityAction callback = null)
    {
        SceneManager.LoadScene(sceneName);
        //场景在这一帧结束时才加载完，加载完之后再执行回调
        UnityAction<Scene, LoadSceneMode> onLoaded = null;
        onLoaded = (scene, mode) =>
        {
            SceneManager.sceneLoaded -= onLoaded;
            callback?.Invoke();
        };
        SceneManager.sceneLoaded += onLoaded;
    }

    /// <summary>
    /// 异步加载场景
    /// </summary>
    /// <param name="sceneName"></param>
    /// <param name="callback">加载完场景之后想做的事</param>
    public void LoadSceneAsyn(string sceneName, UnityAction callback = null)
    {
        MonoMgr.Instance.StartCoroutine(ReallyLoadSceneAsyn(sceneName, callback));
    }

    private IEnumerator ReallyLoadSceneAsyn(string sceneName, UnityAction callback)
    {
        AsyncOperation ao = SceneManager.LoadSceneAsync(sceneName);

        //每帧会执行一次
        //不停的通知想知道进度情况的人 当前进度情况
        while (!ao.isDone)
        {
            // Sends the raw progress under E_SceneLoadChange every frame until the load is done,
            // so listeners must accept a float.
            EventCenter.Instance.EventTrigger<float>(E_EventType.E_SceneLoadChange, ao.progress);
            yield return 0;
        }

        // The loop ends without reporting the finished state, so 1 is sent here before the
        // callback runs, and progress listeners always see completion.
        EventCenter.Instance.EventTrigger<float>(E_EventType.E_SceneLoadChange, 1);
        //场景加载完毕之后执行想要做的事情
        callback?.Invoke();
    }

}
