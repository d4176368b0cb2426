/*
 * Relays an animation event's int argument to every subscriber of checkCallBack; with none, the
 * call does nothing.
 */
using UnityEngine;
using UnityEngine.Events;

//事件中心一般会把回调函数定义在类中，而不是自定义的如何Delegate
//系统自带的UnityEvent可以直接用inpeactor连接函数
//非系统自带的delegate好像只能通过代码连接对应的函数
public class AnimationEvent : MonoBehaviour
{
    public event UnityAction<int> checkCallBack;
    public void SkillEffectPlay(int count)
    {
        if(checkCallBack != null)
            checkCallBack.Invoke(count);
    }
}
