/*
 * Singleton for MonoBehaviours placed in a scene: the first one to wake registers itself and
 * persists across scene loads, and Instance is null until then.
 */
using UnityEngine;

/// <summary>
/// 继承MonoBehaviour的单例模式基类
/// 继承自它的脚本作为单例脚本 只是需要在场景中挂载一次脚本即可
/// </summary>
/// <typeparam name="T"></typeparam>
public class SingletonMono<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;
    public static T Instance
    {
        get
        {
            return instance;
        }
    }
    protected virtual void Awake()
    {
        if (instance != null)
        {
            // Only the duplicate component is removed; its GameObject remains.
            Destroy(this);
            return;
        }

        instance = this as T;

        //注意：让单例模式继承自Mono的脚本默认过场景都不会移除
        //因为只需要场景挂一次
        //如果不需要过场景也不会移除 就取消过场景不会移除
        DontDestroyOnLoad(this.gameObject);
    }
}
