/*
 * Owns the UI canvas, built from Resources "UI/Canvas" on first use and kept across scene loads,
 * with the layers Bottom, Middle, Top and System. Panels are prefabs "UI/" + class name, one at a
 * time per class: ShowPanel builds and records one (or returns the one already shown), HidePanel
 * forgets it at once and destroys it at once or when its fade-out ends.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// UI层级
/// </summary>
public enum E_UILayer
{
    Bottom,
    Middle,
    Top,
    System,
}

/// <summary>
/// UI管理器：管理所有显示中的面板
/// </summary>
public class UIManager : BaseManager<UIManager>
{
    public Transform bottomLayer;
    private Transform middleLayer;
    private Transform topLayer;
    private Transform systemLayer;

    //显示中的面板 键为面板类名
    private Dictionary<string, BasePanel> panelDic = new Dictionary<string, BasePanel>();

    private UIManager()
    {
        GameObject canvas = Object.Instantiate(Resources.Load<GameObject>("UI/Canvas"));
        Object.DontDestroyOnLoad(canvas);

        bottomLayer = canvas.transform.Find("Bottom");
        middleLayer = canvas.transform.Find("Middle");
        topLayer = canvas.transform.Find("Top");
        systemLayer = canvas.transform.Find("System");
    }

    private Transform GetLayer(E_UILayer layer)
    {
        switch (layer)
        {
            case E_UILayer.Bottom:
                return bottomLayer;
            case E_UILayer.Top:
                return topLayer;
            case E_UILayer.System:
                return systemLayer;
            default:
                return middleLayer;
        }
    }

    /// <summary>
    /// 显示面板：已显示则直接返回
    /// </summary>
    public T ShowPanel<T>(E_UILayer layer = E_UILayer.Middle) where T : BasePanel
    {
        string panelName = typeof(T).Name;
        if (panelDic.TryGetValue(panelName, out BasePanel shown))
        {
            if (shown != null)
                return shown as T;
            //已被别处销毁，重新创建
            panelDic.Remove(panelName);
        }

        GameObject panelObj = Object.Instantiate(Resources.Load<GameObject>("UI/" + panelName));
        panelObj.transform.SetParent(GetLayer(layer), false);

        T panel = panelObj.GetComponent<T>();
        panelDic.Add(panelName, panel);
        panel.ShowMe();
        return panel;
    }

    /// <summary>
    /// 隐藏面板：立即从记录中移除；isFade为true时淡出结束后销毁，否则立即销毁
    /// </summary>
    public void HidePanel<T>(bool isFade = false) where T : BasePanel
    {
        string panelName = typeof(T).Name;
        if (!panelDic.TryGetValue(panelName, out BasePanel panel))
            return;

        panelDic.Remove(panelName);
        if (panel == null)
            return;

        if (isFade)
        {
            panel.HideMe(() =>
            {
                Object.Destroy(panel.gameObject);
            });
        }
        else
        {
            panel.HideMe(null);
            Object.Destroy(panel.gameObject);
        }
    }

    /// <summary>
    /// 得到显示中的面板，没有则为null
    /// </summary>
    public T GetPanel<T>() where T : BasePanel
    {
        if (panelDic.TryGetValue(typeof(T).Name, out BasePanel panel))
            return panel as T;
        return null;
    }

    /// <summary>
    /// 立即销毁除T和System层之外的所有显示中的面板
    /// </summary>
    public void CleanPanel<T>() where T : BasePanel
    {
        string keepName = typeof(T).Name;
        List<string> removeList = new List<string>();
        foreach (KeyValuePair<string, BasePanel> item in panelDic)
        {
            if (item.Key == keepName)
                continue;
            if (item.Value != null && item.Value.transform.parent == systemLayer)
                continue;

            if (item.Value != null)
                Object.Destroy(item.Value.gameObject);
            removeList.Add(item.Key);
        }

        foreach (string panelName in removeList)
            panelDic.Remove(panelName);
    }
}
