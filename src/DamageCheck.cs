/*
 * Forwards an animation event's id to checkCallBack subscribers and ignores the call when none
 * exist.
 */
using UnityEngine;
using UnityEngine.Events;

//用来与动画事件中的检查点连接
public class DamageCheck : MonoBehaviour
{
    public event UnityAction<int> checkCallBack;

    public void CheckDamage(int id)
    {
        if (checkCallBack != null)
            checkCallBack.Invoke(id);
    }
}
