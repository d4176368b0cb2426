/*
 * Patrol state: the enemy alternates between a random point left of its spawn and one right of it,
 * pausing at each, and backs off from walls and edges. It switches to the chase state whenever the
 * player enters a box around it. Only the x of the target is chosen, and arrival is judged on x
 * alone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 该状态为野猪的巡逻状态
/// </summary>
public class AIStatePatrol : AIStateBase
{
    private float rangeX;
    private float waitTime;
    private float moveRangeX;
    private float moveRangeY;

    private int index;
    private Vector2 targetPos;
    private bool isWait;
    private Coroutine edgeOrWallCoroutine;
    /// <summary>
    /// Starts true so the first update picks a target.
    /// </summary>
    private bool isArrive = true;

    public AIStatePatrol(AILogic logic) : base(logic)
    {
        rangeX = aiLogic.aiInfo.f_patrol_range_x;
        waitTime = aiLogic.aiInfo.f_patrol_waitTime;
        moveRangeX = aiLogic.aiInfo.f_move_range_x;
        moveRangeY = aiLogic.aiInfo.f_move_range_y;
    }
    public override void EnterAIState()
    {
        // Patrol always walks at the base speed from property.
        aiLogic.enemy.moveSpeed = aiLogic.enemy.property.speed;
        isArrive = true;
        isWait = false;
    }
    public override void ExitAIState()
    {
        if (edgeOrWallCoroutine != null)
        {
            MonoMgr.Instance.StopCoroutine(edgeOrWallCoroutine);
        }
    }
    public override void UpdateAIState()
    {
        if(!isWait)
        {
            if (isArrive)
            {
                GetTargetPos();
                isArrive = false;
            }
            else
            {
                aiLogic.enemy.EnemyMove(targetPos - (Vector2)aiLogic.enemy.transform.position);
                if (Mathf.Abs(aiLogic.enemy.transform.position.x - targetPos.x) < 0.05f)
                {
                    isArrive = true;
                    aiLogic.enemy.EnemyMove(Vector2.zero);
                    // While isWait is set, the movement branch is skipped until this coroutine
                    // clears it.
                    MonoMgr.Instance.StartCoroutine(WaitMove());
                }

                if (aiLogic.enemy.physicCheck.isWallSide || aiLogic.enemy.physicCheck.isEdge)
                {
                    edgeOrWallCoroutine = MonoMgr.Instance.StartCoroutine(WaitEdgeOrWall());
                }

            }
        }

        // Detection runs even while waiting, so a pause never delays the switch to chase.
        if (Mathf.Abs(aiLogic.enemy.transform.position.x - PlayerObject.player.transform.position.x) < moveRangeX
            && Mathf.Abs(aiLogic.enemy.transform.position.y - PlayerObject.player.transform.position.y) < moveRangeY)
        {
            aiLogic.ChangeAIState(E_AI_STATE.MOVE_STATE);
        }

        
    }

    private IEnumerator WaitMove()
    {
        isWait = true;
        yield return new WaitForSeconds(waitTime);
        isWait = false;
    }

    private IEnumerator WaitEdgeOrWall()
    {
        isWait = true;
        aiLogic.enemy.EnemyMove(Vector2.zero);
        yield return new WaitForSeconds(waitTime);
        
        // If both conditions hold, the later leftward push replaces the rightward one.
        if (aiLogic.enemy.physicCheck.isLeftWall || !aiLogic.enemy.physicCheck.isLeftEdge)
        {
            aiLogic.enemy.EnemyMove(Vector2.right);
        }

        if (aiLogic.enemy.physicCheck.isRightWall || !aiLogic.enemy.physicCheck.isRightEdge)
        {
            aiLogic.enemy.EnemyMove(Vector2.left);
        }
        yield return new WaitForSeconds(waitTime);
        isWait = false;
        // Forces a new target once the push-back ends.
        isArrive = true;
    }

    private void GetTargetPos()
    {
        // index flips 0, 1, 0, so with rangeX 3 and spawn x 5, targets alternate between 2..5 and
        // 5..8. It is not reset on entry, so the alternation carries across visits.
        switch (index)
        {
            case 0:
                targetPos.x = UnityEngine.Random.Range(aiLogic.enemy.bornPos.x - rangeX, aiLogic.enemy.bornPos.x);
                ++index;
                break;
            case 1:
                targetPos.x = UnityEngine.Random.Range(aiLogic.enemy.bornPos.x, aiLogic.enemy.bornPos.x + rangeX);
                --index;
                break;
        }
    }

}
