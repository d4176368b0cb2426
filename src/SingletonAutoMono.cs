/*
 * Makes a MonoBehaviour singleton on first use. When no instance is held, Instance builds a
 * GameObject named after the type, adds T to it and keeps it across scene loads; nothing else
 * assigns the static field.
 */
using UnityEngine;

/// <summary>
/// 注意：使用单例模式的对象 内部不能使用构造方法
/// Mono的单例模式基类 需要的单例模式对象直接继承该类即可
/// </summary>
/// <typeparam name="T"></typeparam>
public class SingletonAutoMono<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;
    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                //如果进入这里说明场景上没有该脚本
                //那么我们需要自己创建一个该脚本的对象
                GameObject obj = new GameObject();
                //设置对象的名字为脚本的名字
                obj.name = typeof(T).ToString();
                //让对像动态挂载该脚本 同时脚本内的Awake方法会执行  也会赋值给单例对象
                instance = obj.AddComponent<T>();
                //一般默认切换场景时 该对象会移除
                //但是我们想要当前对象过场景时不移除
                DontDestroyOnLoad(obj);
            }

            return instance;

        }
    }
}
