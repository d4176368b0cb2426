/*
 * Base for every UI panel. Awake makes sure a CanvasGroup exists and Start calls Init once. ShowMe
 * fades the panel in from alpha 0; HideMe fades it out from alpha 1 and, when alpha reaches 0,
 * calls the given callback once. Fades run on unscaled time, so they also work while the game is
 * paused.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 面板基类：淡入淡出，子类在Init中初始化控件
/// </summary>
public abstract class BasePanel : MonoBehaviour
{
    protected CanvasGroup canvasGroup;
    //淡入淡出速度（每秒改变的透明度）
    protected float alphaSpeed = 10;

    private bool isShow;
    //淡出结束后的回调
    private UnityAction hideCallBack;

    protected virtual void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        if (canvasGroup == null)
            canvasGroup = gameObject.AddComponent<CanvasGroup>();
    }

    protected virtual void Start()
    {
        Init();
    }

    /// <summary>
    /// 初始化控件、注册按钮事件
    /// </summary>
    public abstract void Init();

    public virtual void ShowMe()
    {
        canvasGroup.alpha = 0;
        isShow = true;
    }

    public virtual void HideMe(UnityAction callBack)
    {
        canvasGroup.alpha = 1;
        isShow = false;
        hideCallBack = callBack;
    }

    protected virtual void Update()
    {
        //淡入
        if (isShow && canvasGroup.alpha < 1)
        {
            canvasGroup.alpha += alphaSpeed * Time.unscaledDeltaTime;
            if (canvasGroup.alpha >= 1)
                canvasGroup.alpha = 1;
        }
        //淡出
        else if (!isShow && canvasGroup.alpha > 0)
        {
            canvasGroup.alpha -= alphaSpeed * Time.unscaledDeltaTime;
            if (canvasGroup.alpha <= 0)
            {
                canvasGroup.alpha = 0;
                UnityAction callBack = hideCallBack;
                hideCallBack = null;
                callBack?.Invoke();
            }
        }
    }
}
