/*
 * Places a skill effect at its owner's world position without parenting it, mirrors its rotation
 * and scale to the owner's facing, then starts the skill. Rotation and scale are rebuilt from
 * values saved in Awake on every deployment, so mirroring does not compound.
 */
using UnityEngine;

public class OriginDeployer : SkillDeployer
{
    // 初始中心坐标

    private Vector3 originPosition;

    private Vector3 originRotation;
    private Vector3 originScale;

    private Vector3 tempPosition;

    protected override void Awake()
    {
        base.Awake();

        originPosition = transform.position;
        originRotation = transform.localEulerAngles;
        originScale = transform.localScale;
    }

    public override void DeploySkill()
    {
        tempPosition = skillData.owner.transform.position;
        // The object is not parented, so it stays where it was cast while the owner moves on.
        transform.position = tempPosition;

        if (skillData.owner.GetComponentInChildren<SpriteRenderer>().flipX)
        {
            // Uses world eulerAngles, negating only z, while scale flips on x.
            transform.eulerAngles = new Vector3(originRotation.x, originRotation.y, -originRotation.z);            //镜像角度
            transform.localScale = new Vector3(-1f * originScale.x, originScale.y, originScale.z);                     //镜像大小
        }
        else 
        {
            transform.eulerAngles = new Vector3(originRotation.x, originRotation.y, originRotation.z);             //正常角度
            transform.localScale = new Vector3(originScale.x, originScale.y, originScale.z);                            //正常大小
        }

        StartSkill();
    }
}
