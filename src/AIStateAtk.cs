/*
 * Attack state: the enemy stops, waits f_atk_firstWaitTime, attacks, then waits the cooldown
 * f_atk_CDWaitTime ("min,max" for a random wait between the two, or one number for a fixed wait)
 * before each next attack. It returns to the chase state once the player is out of attack range
 * on x or behind the enemy. The timers run on MonoMgr; entering and leaving bump a counter, so a
 * coroutine from an earlier entry stops at its next check instead of attacking.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 攻击状态
/// </summary>
public class AIStateAtk : AIStateBase
{
    private float atkRange;
    private float firstWaitTime;
    private float cdMin;
    private float cdMax;

    //进入和退出时都加一，让之前开启的协程失效
    private int enterCount;

    public AIStateAtk(AILogic logic) : base(logic)
    {
        atkRange = aiLogic.aiInfo.f_atk_range_x;
        firstWaitTime = aiLogic.aiInfo.f_atk_firstWaitTime;

        // "1,2" 表示1到2秒之间随机，"1.5" 表示固定1.5秒
        string[] cd = (aiLogic.aiInfo.f_atk_CDWaitTime ?? "").Split(',');
        cdMin = string.IsNullOrEmpty(cd[0]) ? 0 : float.Parse(cd[0]);
        cdMax = cd.Length > 1 && !string.IsNullOrEmpty(cd[1]) ? float.Parse(cd[1]) : cdMin;
    }

    public override void EnterAIState()
    {
        ++enterCount;
        aiLogic.enemy.EnemyMove(Vector2.zero);
        MonoMgr.Instance.StartCoroutine(AttackLoop(enterCount));
    }

    public override void ExitAIState()
    {
        ++enterCount;
    }

    public override void UpdateAIState()
    {
        float enemyX = aiLogic.enemy.transform.position.x;
        float playerX = PlayerObject.player.transform.position.x;

        //玩家离开攻击范围，或者跑到了身后，重新追击
        if (Mathf.Abs(playerX - enemyX) > atkRange
            || (aiLogic.enemy.BodyIsRight && playerX < enemyX)
            || (aiLogic.enemy.BodyIsLeft && playerX > enemyX))
        {
            aiLogic.ChangeAIState(E_AI_STATE.MOVE_STATE);
        }
    }

    private bool IsStillValid(int id)
    {
        // 敌人被销毁（比如切换地图）后协程也要停止
        return id == enterCount && aiLogic.enemy != null && !aiLogic.enemy.isDead;
    }

    private IEnumerator AttackLoop(int id)
    {
        yield return new WaitForSeconds(firstWaitTime);
        while (IsStillValid(id))
        {
            aiLogic.enemy.Attack();
            float cdTime = cdMax > cdMin ? UnityEngine.Random.Range(cdMin, cdMax) : cdMin;
            yield return new WaitForSeconds(cdTime);
        }
    }
}
