/*
 * A pooled pickup. When enabled it is flung up at random and cannot be collected for 0.75 seconds;
 * after that, a Player-tagged overlap raises E_Pick_Thing with this object and returns it to the
 * pool.
 */
using UnityEngine;

public class PickThingObject : MonoBehaviour
{
    //掉落物种类
    public E_Pick_Thing_Type pickThingType;

    public int num;
    //等待数秒后，可以被吸收
    public bool canPick;
    public Rigidbody2D rb;
    public string objName;

    private void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
    }

    private void OnEnable()
    {
        //向上抛出
        rb.AddForce(new Vector2(UnityEngine.Random.Range(-5f, 5f), UnityEngine.Random.Range(0f, 4f)), ForceMode2D.Impulse);
        //等待
        canPick = false;
        // Invoke looks the method up by its name string, so renaming WaitForCanPick breaks the
        // unlock.
        Invoke("WaitForCanPick", 0.75f);
    }

    public void Init(PickThingInfo info)
    {
        // The table value maps by position: 0 is RecoverHP, 1 RecoverMP, 2 RecoverSP.
        pickThingType = (E_Pick_Thing_Type)info.f_thing_Type;
        num = info.f_value;
        objName = info.f_name;
    }

    //碰撞箱是Gameobject，因这里会拾取物品
    private void OnTriggerStay2D(Collider2D other)
    {
        // Stay rather than Enter, so a player who is already standing on the item collects it once
        // the delay ends.
        if (canPick == false)
        {
            return;
        }

        if (other.CompareTag("Player"))
        {
            EventCenter.Instance.EventTrigger<PickThingObject>(E_EventType.E_Pick_Thing, this);
            PoolMgr.Instance.PushObj(gameObject);
        }
    }

    public void WaitForCanPick()
    {
        canPick = true;
    }
}

/// <summary>
/// 掉落物种类（表中f_thing_Type从0开始）
/// </summary>
public enum E_Pick_Thing_Type
{
    RecoverHP,
    RecoverMP,
    RecoverSP,
}
