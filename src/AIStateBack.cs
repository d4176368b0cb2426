/*
 * Return state: the enemy stands still for f_back_waitTime, then walks back toward its spawn x.
 * Within 0.1 of it (or once it has passed it) the enemy stops and goes back to patrol. The wait
 * runs on MonoMgr; a wait from an earlier entry does not release a later one.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 返回出生点状态
/// </summary>
public class AIStateBack : AIStateBase
{
    private float waitTime;
    private bool isCanMove;
    //开始返回时的方向，越过出生点也算到达
    private float moveSign;
    private int enterCount;

    public AIStateBack(AILogic logic) : base(logic)
    {
        waitTime = aiLogic.aiInfo.f_back_waitTime;
    }

    public override void EnterAIState()
    {
        ++enterCount;
        isCanMove = false;
        moveSign = 0;
        aiLogic.enemy.EnemyMove(Vector2.zero);
        MonoMgr.Instance.StartCoroutine(BackWaitTime(enterCount));
    }

    public override void ExitAIState()
    {
        ++enterCount;
        isCanMove = false;
    }

    public override void UpdateAIState()
    {
        if (!isCanMove)
            return;

        float dx = aiLogic.enemy.bornPos.x - aiLogic.enemy.transform.position.x;
        if (moveSign == 0)
            moveSign = Mathf.Sign(dx);

        if (Mathf.Abs(dx) <= 0.1f || Mathf.Sign(dx) != moveSign)
        {
            aiLogic.enemy.EnemyMove(Vector2.zero);
            aiLogic.ChangeAIState(E_AI_STATE.PATROL_STATE);
        }
        else
        {
            aiLogic.enemy.EnemyMove(new Vector2(dx, 0));
        }
    }

    private IEnumerator BackWaitTime(int id)
    {
        yield return new WaitForSeconds(waitTime);
        if (id == enterCount)
            isCanMove = true;
    }
}
