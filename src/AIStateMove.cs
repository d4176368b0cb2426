/*
 * Chase state: after a configured delay the enemy walks toward the player until it is within
 * attack range, then hands over to the attack state. It falls back to the return state once it
 * strays too far from its spawn, loses the player, or meets a wall or edge.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AIStateMove: AIStateBase
{
    private float atkRange;
    private float moveWaitTime;
    private bool isCanMove;
    private float moveRangeMax;
    private float moveDistanceRangeX;
    private Coroutine moveWaitCoroutine;

    public AIStateMove(AILogic logic) : base(logic)
    {
        atkRange = aiLogic.aiInfo.f_atk_range_x;
        moveWaitTime = aiLogic.aiInfo.f_move_waitTime;
        moveRangeMax = aiLogic.aiInfo.f_move_range_max_x;
        moveDistanceRangeX = aiLogic.aiInfo.f_move_Distance_max_x;
    }

    public override void EnterAIState()
    {
        isCanMove = false;
        // The timer runs on MonoMgr; ExitAIState stops it, and each entry starts a fresh one.
        moveWaitCoroutine = MonoMgr.Instance.StartCoroutine(MoveWaitTime(moveWaitTime));
    }

    public override void ExitAIState()
    {
        MonoMgr.Instance.StopCoroutine(moveWaitCoroutine);
    }

    public override void UpdateAIState()
    {
        // These leash checks run every frame, even during the start delay.
        if (Mathf.Abs(aiLogic.enemy.transform.position.x - aiLogic.enemy.bornPos.x) > moveRangeMax
            || Mathf.Abs(aiLogic.enemy.transform.position.x - PlayerObject.player.transform.position.x) > moveDistanceRangeX
            || aiLogic.enemy.physicCheck.isWallSide || aiLogic.enemy.physicCheck.isEdge)
        {
            aiLogic.enemy.EnemyMove(Vector2.zero);
            aiLogic.ChangeAIState(E_AI_STATE.BACK_STATE);
        }
        else
        {
            if(isCanMove)
            {
                // Example with atkRange 1.5 and the enemy at x 10: a player at 7 gives -3, so the
                // enemy walks left. A player at 9 is inside range, so the enemy walks left only to
                // turn if it faces right; otherwise it stops and attacks.
                if(PlayerObject.player.transform.position.x - aiLogic.enemy.transform.position.x < -atkRange
                    || (aiLogic.enemy.BodyIsRight && PlayerObject.player.transform.position.x < aiLogic.enemy.transform.position.x))
                {
                    aiLogic.enemy.EnemyMove(Vector2.left);
                }
                else if(PlayerObject.player.transform.position.x - aiLogic.enemy.transform.position.x > atkRange 
                    || (aiLogic.enemy.BodyIsLeft && PlayerObject.player.transform.position.x > aiLogic.enemy.transform.position.x))
                {
                    aiLogic.enemy.EnemyMove(Vector2.right);
                }
                else
                {
                    aiLogic.enemy.EnemyMove(Vector2.zero);
                    aiLogic.ChangeAIState(E_AI_STATE.ATK_STATE);
                }
            }
           
        }
    }

    private IEnumerator MoveWaitTime(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        isCanMove = true;
    }
}
