/*
 * Finds the living, non-player roles hit by a skill by reading the skill's range string and
 * querying 2D physics for overlapping colliders. CheckAttackSelector dispatches on the selector
 * type to one of three shape checkers. Each checker parses comma-separated numbers from checkRange
 * and mirrors the x offset when the owner's sprite is flipped. It then builds a query shape around
 * the caster's position and passes every collider found through CheckLegalTarget, which resolves
 * the RoleObject on the collider's parent. The rectangle and sector checkers also draw their shape
 * as red debug lines lasting one second, and the sector checker adds an angle filter on top of a
 * circle query.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AttackSelector
{
    /// <summary>
    /// Line maps to the rectangle check. Any value outside the three enum members throws
    /// ArgumentException, so a table entry with an unknown type fails here instead of returning an
    /// empty list.
    /// </summary>
    public List<RoleObject> CheckAttackSelector(SkillProperty info, Transform skillTransform)
    {
        switch (info.selectorType)
        {
            case E_Skill_Selector_Type.Line:
                return RectRangeChecker(info, skillTransform);
            case E_Skill_Selector_Type.Circle:
                return CircleRangeChecker(info, skillTransform);
            case E_Skill_Selector_Type.Sector:
                return SectorRangeChecker(info, skillTransform);
            default:
                throw new ArgumentException("Invalid range type");
        }
    }

    /// <summary>
    /// Accepts a collider only when its parent carries a RoleObject that is alive and whose
    /// roleType is not Player. The skillCaster argument is not consulted, so leaving out the caster
    /// depends only on its role type. Colliders with no parent are always rejected.
    /// </summary>
    public bool CheckLegalTarget(Collider2D obj, Transform skillCaster)
    {
        //当父对象还是空时
        if (obj.transform.parent == null)
        {
            return false;
        }
        RoleObject roleObject = obj.transform.parent.GetComponent<RoleObject>();
        //当父物体Script为空时
        if (roleObject == null)
        {
            return false;
        }
        //没死
        if(roleObject.isDead)
        {
            return false;
        }
        //不是自己
        if(roleObject.roleType == E_Role_Type.Player)
        {
            return false;
        }

        return true;
    }

    //矩形检测区域

    public List<RoleObject> RectRangeChecker(SkillProperty info, Transform skillCaster)
    {
        //最终需要返回的结果
        List<RoleObject> roleObjects = new List<RoleObject>();

        
        // checkRange holds offsetX,offsetY,width,height. Fewer than four entries throws
        // IndexOutOfRangeException, and non-numeric text throws FormatException from float.Parse,
        // which follows the current culture.
        string[] rangeData = info.checkRange.Split(',');

        // The x offset is negated when the first SpriteRenderer found on the owner or its children
        // is flipped, so the box sits on the side the sprite faces. For example, "1.5,0,2,1"
        // centres a 2 by 1 box 1.5 units right of the caster, or 1.5 units left when flipped.
        float offsetX = float.Parse(rangeData[0]) * (info.owner.GetComponentInChildren<SpriteRenderer>().flipX ? -1 : 1);
        float offsetY = float.Parse(rangeData[1]);
        float rectW = float.Parse(rangeData[2]);
        float rectH = float.Parse(rangeData[3]);

        //骑士的坐标+偏移量
        Vector2 center = new Vector2(skillCaster.position.x + offsetX, skillCaster.position.y + offsetY);
        //范围大小
        Vector2 size = new Vector2(rectW, rectH);

        //检测范围内的碰撞体
        Collider2D[] objectsInRange = Physics2D.OverlapBoxAll(center, size, 0);
        // Drawn from the same offsets and size as the query, so the red outline matches the box
        // actually tested.
        DebugDraw(skillCaster, offsetX, offsetY, rectW, rectH);
        //遍历碰撞到的物体
        foreach (var obj in objectsInRange)
        {
            if (CheckLegalTarget(obj, skillCaster))
            {
                Debug.Log(obj.name);
                // A role with several child colliders inside the box is added once per collider,
                // so the list can hold the same role more than once.
                roleObjects.Add(obj.transform.parent.GetComponent<RoleObject>());
            }
        }

        return roleObjects;
    }

    //圆形检测区域
    public List<RoleObject> CircleRangeChecker(SkillProperty info, Transform skillCaster)
    {
        //最终需要返回的结果
        List<RoleObject> roleObjects = new List<RoleObject>();

        // checkRange here holds offsetX,offsetY,radius; a fourth entry, if present, is ignored.
        string[] rangeData = info.checkRange.Split(',');

        float offsetX = float.Parse(rangeData[0]) * (info.owner.GetComponentInChildren<SpriteRenderer>().flipX ? -1 : 1);
        float offsetY = float.Parse(rangeData[1]);
        float radius = float.Parse(rangeData[2]);

        //检测范围内的碰撞体
        Collider2D[] objectsInRange = Physics2D.OverlapCircleAll(new Vector2(skillCaster.position.x + offsetX, skillCaster.position.y + offsetY), radius);
        //遍历碰撞到的物体
        foreach (var obj in objectsInRange)
        {
            if (CheckLegalTarget(obj, skillCaster))
            {
                Debug.Log(obj.name);
                roleObjects.Add(obj.transform.parent.GetComponent<RoleObject>());
            }
        }
        
        return roleObjects;
    }


    //扇形检测区域
    public List<RoleObject> SectorRangeChecker(SkillProperty info, Transform skillCaster)
    {
        //最终需要返回的结果
        List<RoleObject> roleObjects = new List<RoleObject>();

        // Sector data is offsetX,offsetY,radius,angle, with the angle in degrees.
        string[] rangeData = info.checkRange.Split(',');

        float offsetX = float.Parse(rangeData[0]) * (info.owner.GetComponentInChildren<SpriteRenderer>().flipX ? -1 : 1);
        float offsetY = float.Parse(rangeData[1]);
        float radius = float.Parse(rangeData[2]);
        float angle = float.Parse(rangeData[3]);

        //扇形圆心：骑士的坐标+偏移量
        Vector2 center = new Vector2(skillCaster.position.x + offsetX, skillCaster.position.y + offsetY);
        // The circle query gathers every candidate within the radius; the angular test below then
        // trims the set to the wedge.
        Collider2D[] objectsInRange = Physics2D.OverlapCircleAll(center, radius);
        // One wedge edge is straight down and the other is down rotated by angle about z,
        // counter-clockwise when positive; flipping negates the angle so the wedge mirrors. For
        // example, angle 90 turns (0,-1) into (1,0) unflipped, or (-1,0) when flipped.
        Vector3 rotatedEnd = Quaternion.AngleAxis(angle * (info.owner.GetComponentInChildren<SpriteRenderer>().flipX ? -1 : 1), Vector3.forward) * Vector3.down;

        // A zero rotation leaves Vector3.down unchanged, so this edge stays downward whatever the
        // facing.
        Vector3 forwardDir = Quaternion.AngleAxis(0, Vector3.forward) * Vector3.down;
        DebugDrawSector(skillCaster, offsetX, offsetY, radius, rotatedEnd); // 绘制扇形边界

        foreach (var obj in objectsInRange)
        {
            if (CheckLegalTarget(obj, skillCaster))
            {
                RoleObject roleObject = obj.transform.parent.GetComponent<RoleObject>();

                if (roleObject != null)
                {
                    // Direction is measured to the collider's transform position, not its nearest
                    // point, so a body that overlaps the circle but whose pivot lies outside the
                    // wedge is skipped.
                    Vector2 toObj = (Vector2)obj.transform.position - center;

                    // Vector2.Angle gives unsigned degrees from 0 to 180. For example, with angle
                    // 90 and edges down and right, a target down-right gives 45+45=90 and passes,
                    // while a target straight up gives 180+90=270 and fails.
                    float angleLeft = Vector2.Angle(forwardDir, toObj);
                    float angleRight = Vector2.Angle(rotatedEnd, toObj);

                    //扇形内的点两角之和等于angle，留出浮点误差
                    if (angleLeft + angleRight <= angle + 0.01f)
                    {
                        Debug.Log(obj.name);
                        roleObjects.Add(roleObject);
                    }
                }
            }
        }

        return roleObjects;
    }

    // DebugDraw矩形可视化
    public void DebugDraw(Transform transform, float offsetX, float offsetY, float rectW, float rectH)
    {
        // Each edge sits half the width or height from the offset centre, matching how
        // OverlapBoxAll treats size as full extents around the centre.
        Debug.DrawLine(new Vector3(transform.position.x + offsetX - rectW / 2, transform.position.y + offsetY + rectH / 2, 0), new Vector3(transform.position.x + offsetX + rectW / 2, transform.position.y + offsetY + rectH / 2, 0), Color.red, 1f); //左上到右上
        Debug.DrawLine(new Vector3(transform.position.x + offsetX - rectW / 2, transform.position.y + offsetY - rectH / 2, 0), new Vector3(transform.position.x + offsetX + rectW / 2, transform.position.y + offsetY - rectH / 2, 0), Color.red, 1f); //左下到右下
        Debug.DrawLine(new Vector3(transform.position.x + offsetX - rectW / 2, transform.position.y + offsetY + rectH / 2, 0), new Vector3(transform.position.x + offsetX - rectW / 2, transform.position.y + offsetY - rectH / 2, 0), Color.red, 1f); //左上到左下
        Debug.DrawLine(new Vector3(transform.position.x + offsetX + rectW / 2, transform.position.y + offsetY + rectH / 2, 0), new Vector3(transform.position.x + offsetX + rectW / 2, transform.position.y + offsetY - rectH / 2, 0), Color.red, 1f); //右上到右下
    }


    /// <summary>
    /// Draws the downward edge at full radius, then the edge along rotatedEnd, then a circle of the
    /// given radius around the offset centre.
    /// </summary>
    public void DebugDrawSector(Transform transform, float offsetX, float offsetY, float radius, Vector3 rotatedEnd)
    {
        // 绘制扇形边界
        Debug.DrawLine(new Vector3(transform.position.x + offsetX, transform.position.y + offsetY, 0),
                       new Vector3(transform.position.x + offsetX, transform.position.y + offsetY - radius, 0), Color.red, 1f);

        // 绘制旋转后的边界线
        Debug.DrawLine(new Vector3(transform.position.x + offsetX, transform.position.y + offsetY, 0),
                       new Vector3(transform.position.x + offsetX + rotatedEnd.x, transform.position.y + offsetY + rotatedEnd.y, 0), Color.red, 1f);

        // 绘制扇形弧线
        int segments = 12; // 分割扇形的段数
        // Twelve steps over 2π give a full circle of twelve chords, each spanning 30 degrees.
        float angleStep = 2 * Mathf.PI / segments;

        for (int i = 0; i < segments; i++)
        {
            float startAngle = angleStep * i;
            float endAngle = angleStep * (i + 1);
            float startX = transform.position.x + offsetX + Mathf.Cos(startAngle) * radius;
            float startY = transform.position.y + offsetY + Mathf.Sin(startAngle) * radius;
            float endX = transform.position.x + offsetX + Mathf.Cos(endAngle) * radius;
            float endY = transform.position.y + offsetY + Mathf.Sin(endAngle) * radius;
            Debug.DrawLine(new Vector3(startX, startY, 0), new Vector3(endX, endY, 0), Color.red, 1f);
        }
    }
}

/// <summary>
/// 技能范围检测器类型（技能表f_skill_type）
/// </summary>
public enum E_Skill_Selector_Type
{
    Line,
    Circle,
    Sector,
}
