/*
 * Lazily creates a singleton. The first Instance read with no live instance builds a GameObject
 * named after T, adds a T and keeps it across scene loads. A destroyed instance also compares
 * equal to null, so it is recreated.
 */
using UnityEngine;


/// <summary>
/// 自动创建的单例模式Mono模型
/// T 泛型 希望这个类 作用为单例模式的某种类型
/// </summary>
/// <typeparam name="T"></typeparam>
public class SingletonAutoMono2<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T instance;
    /// <summary>
    /// 对外提供获取单例对象的关键
    /// </summary>
    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject obj = new GameObject();
                //设置对象的名字为 单例的名字
                obj.name = typeof(T).Name;
                //给它添加想要的单例脚本
                instance = obj.AddComponent<T>();
                //过场景的时候 不移除这个物体
                DontDestroyOnLoad(obj);
            }
            return instance;
        }
    }
}
