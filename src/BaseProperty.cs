/*
 * Holds shared combat stats; the constructor ignores the id and sets nothing.
 */
using UnityEngine;

//敌人的数据模型
/// <summary>
/// 敌人数据类，目标怪物赋值于这个类.
/// </summary>
public class BaseProperty
{
    public int nowHP;
    public int maxHP;

    public int atk;
    public int def;

    public int speed;

    public BaseProperty(int infoID)
    {
    }
}
