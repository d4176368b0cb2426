/*
 * Per-enemy AI state machine built from one AIInfo row. It starts in patrol; ChangeAIState exits
 * the current state and enters the new one, and UpdateAI runs the current state each frame until
 * the enemy is dead.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// AI状态
/// </summary>
public enum E_AI_STATE
{
    PATROL_STATE,
    MOVE_STATE,
    ATK_STATE,
    BACK_STATE,
}

/// <summary>
/// 敌人AI逻辑：管理巡逻、追击、攻击、返回四个状态
/// </summary>
public class AILogic
{
    public EnemyObject enemy;
    public AIInfo aiInfo;

    private Dictionary<E_AI_STATE, AIStateBase> stateDic = new Dictionary<E_AI_STATE, AIStateBase>();
    private AIStateBase nowState;

    public AILogic(EnemyObject enemy, int aiID)
    {
        this.enemy = enemy;
        aiInfo = GameDataManager.Instance.aiInfoDic[aiID];

        stateDic.Add(E_AI_STATE.PATROL_STATE, new AIStatePatrol(this));
        stateDic.Add(E_AI_STATE.MOVE_STATE, new AIStateMove(this));
        stateDic.Add(E_AI_STATE.ATK_STATE, new AIStateAtk(this));
        stateDic.Add(E_AI_STATE.BACK_STATE, new AIStateBack(this));

        //默认巡逻
        nowState = stateDic[E_AI_STATE.PATROL_STATE];
        nowState.EnterAIState();
    }

    /// <summary>
    /// 切换AI状态：先退出旧状态，再进入新状态
    /// </summary>
    public void ChangeAIState(E_AI_STATE state)
    {
        nowState.ExitAIState();
        nowState = stateDic[state];
        nowState.EnterAIState();
    }

    /// <summary>
    /// 每帧由敌人调用，死亡后不再执行
    /// </summary>
    public void UpdateAI()
    {
        if (enemy.isDead)
            return;
        nowState.UpdateAIState();
    }
}
