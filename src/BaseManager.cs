/*
 * Gives plain C# managers a lazily built, process-wide singleton. The first read of Instance finds
 * the subclass's non-public parameterless constructor by reflection and invokes it under a shared
 * lock, so managers keep their constructors private and are reached only through Instance.
 */
using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// 继承自该基类的管理器只需要必须直接使用Instance调用
/// 不是特殊情况不需要在场景上添加该脚本对象
/// </summary>
/// <typeparam name="T"></typeparam>
public abstract class BaseManager<T> where T : class
{
    protected static readonly object lockObj = new object();

    private static T instance;

    /// <summary>
    /// Lets a subclass test for an instance without reading Instance, which would create one.
    /// </summary>
    protected bool InstanceisNull
    {
        get
        {
            return instance == null;
        }
    }

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                //双重判断
                //原因：如果A线程进来了没有对象创建  可是需要对比较长 此时B线程进来了也没有对象
                //执行完A线程之后 B线程还是会在进一次
                //所以要进两次判断null
                lock (lockObj)//为了线程安全 我们还是加上线程锁
                {
                    if (instance == null)
                    {
                        //通过反射得到单例模式类的私有构造函数
                        //得到这个类的无参构造函数 找到无参构造函数是公共的还是非公共的
                        //让程序进行反射调用

                        //typeof(T) 得到反射的类型
                        //GetConstructor 得到构造函数
                        //Type.EmptyTypes  得到空参数

                        Type t = typeof(T);//先持有一个类 再写typeof(类名)

                        // Only non-public constructors are searched. A subclass whose
                        // parameterless constructor is public gets the error below, and Instance
                        // stays null and retries on every access.
                        ConstructorInfo info = t.GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic,null, 
                            Type.EmptyTypes,null);
                        if(info != null)
                        {
                            instance = info.Invoke(null) as T;
                        }             
                        else
                        {
                            Debug.LogError("没有得到对应的无参构造函数");
                        }
                    }
                }

               
            }
            return instance;
        }
    }

    protected BaseManager() { }
}
