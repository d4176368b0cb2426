/*
 * On Start, raises E_Monster_Dead carrying itself, then E_Test with no payload. Listeners must
 * register each name in that same form.
 */
using UnityEngine;

public class MonsterTest : MonoBehaviour
{
    public string monsterName = "Torrac";

    void Start()
    {
        Dead();
    }

    public void Dead()
    {
        EventCenter.Instance.EventTrigger<MonsterTest>(E_EventType.E_Monster_Dead, this);
        EventCenter.Instance.EventTrigger(E_EventType.E_Test);
    }

    void Update()
    {
        
    }
}
