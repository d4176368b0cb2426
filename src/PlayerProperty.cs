/*
 * Player stats come from the level table entry for the given id, which also becomes nowLevel; mana
 * and SP are capped at 100, HP and mana start full and SP starts empty.
 */
using UnityEngine;

// 玩家角色属性类
public class PlayerProperty : BaseProperty
{
    public int nowLevel;
    public int levelUpExp;
    public int nowExp;
    public int maxMana;
    public int nowMana;
    public int maxSP;
    public int nowSP;

    public PlayerProperty(int infoID) : base(infoID) {

        PlayerLevelInfo info = GameDataManager.Instance.playerLevelInfoDic[infoID];
        if (info == null)
        {
            Debug.LogError("玩家等级表为空，id：" + infoID);
            return;
        }
        atk = info.f_atk;
        def = info.f_def;
        maxHP = info.f_hp;
        levelUpExp = info.f_exp_need;
        speed = info.f_speed;

        maxMana = 100;
        maxSP = 100;
        nowLevel = infoID;
        nowExp = 0;

        nowHP = maxHP;
        nowMana = maxMana;
        nowSP = 0;
    }
    
}
