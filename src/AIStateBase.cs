/*
 * Base for AI states: each holds its owning AILogic and implements enter, per-frame update and
 * exit.
 */
using UnityEngine;

public abstract class AIStateBase
{
    protected AILogic aiLogic;
    public abstract void EnterAIState();
    public abstract void UpdateAIState();
    public abstract void ExitAIState();
    public AIStateBase(AILogic aiLogic)
    {
        this.aiLogic = aiLogic;
    }
}
