/*
 * Attaches a pooled skill effect to its owner and mirrors its local placement to the owner's
 * facing before starting the skill. Awake records the starting position, rotation and scale once.
 * DeploySkill rebuilds the local transform from those saved values each time, so repeated
 * deployments don't stack earlier mirroring.
 */
using UnityEngine;

public class FollowDeployer : SkillDeployer
{
    // 初始中心坐标

    private Vector3 originPosition;
    private Vector3 originRotation;
    private Vector3 originScale;

    protected override void Awake()
    {
        base.Awake();

        // This world position is later assigned as localPosition under the owner, so it serves as
        // the offset from the owner.
        originPosition = transform.position;
        originRotation = transform.localEulerAngles;
        originScale = transform.localScale;
    }

    public override void DeploySkill()
    {
        transform.SetParent(skillData.owner.transform);
        transform.localPosition = originPosition;                                   //位置

        if (skillData.owner.GetComponentInChildren<SpriteRenderer>().flipX)
        {
            // Mirroring negates the x position, the z rotation and the x scale together. For
            // example, position (1,0,0) with z 30 becomes (-1,0,0) with z -30.
            transform.localPosition = new Vector3(-1f * originPosition.x, originPosition.y, originPosition.z);         //镜像位置
            transform.localEulerAngles = new Vector3(originRotation.x, originRotation.y, -originRotation.z);            //镜像角度
            transform.localScale = new Vector3(-1f * originScale.x, originScale.y, originScale.z);                     //镜像大小
        }
        else 
        {

            transform.localPosition = new Vector3(originPosition.x, originPosition.y, originPosition.z);               //正常位置
            transform.localEulerAngles = new Vector3(originRotation.x, originRotation.y, originRotation.z);             //正常角度
            transform.localScale = new Vector3(originScale.x, originScale.y, originScale.z);                            //正常大小
        }
        StartSkill();
    }
}
