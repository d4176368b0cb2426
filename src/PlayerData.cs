/*
 * Save-slot state stored as JSON. GameDataManager keeps one per slot in playerDataDic (keys 1 to
 * 3, files PlayerData1 to PlayerData3) and writes it back with SavePlayerData(index). A newly
 * constructed instance starts with empty lists and playerStage "0-0".
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 用来存储玩家数据的类
/// </summary>
public class PlayerData
{
    //玩家位置
    public float playerPositionX;
    public float playerPositionY;
    public float playerPositionZ;

    //玩家地图
    public int saveMap;

    //当前血量
    public int nowHP;
    //最大血量
    public int maxHP;
    //红蓝条
    public int nowMP;
    public int maxMP;

    public int nowSP;
    public int maxSP;

    //玩家钥匙数量
    public int keyNum;

    //玩家是否爬完攀爬面收回
    public bool canOnWall;

    //玩家在攀爬时是否能动
    public bool canChangeClimbState;

    //保存被交互过的物体 比如按钥匙打开过的门
    public List<int> objectInteract = new List<int>();
    //保存加载时不刷新的敌人
    public List<int> enemyHasDeadBeforeRefresh = new List<int>();
    //当前地图下的场景字符串
    public string playerStage = "0-0";
}
