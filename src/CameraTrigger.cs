/*
 * Trigger volume between rooms or below the level. When the player leaves it, the exit direction
 * picks the left or right camera. On a downward exit it also fades the screen, moves the player
 * back to recoverPos and fades in again.
 */
using Cinemachine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraTrigger : MonoBehaviour
{
    public Collider2D coll;
    //两种情况，左右相机的切换和掉落时的自动复位
    [Header("摄像机切换")]
    public bool isSwapcamera = true;
    public CinemachineVirtualCamera cameraOnRight;
    public CinemachineVirtualCamera cameraOnLeft;

    //判断是否掉落
    [Header("掉落检测")]
    public bool isFallCheck = true;
    public Vector2 recoverPos;

    //当摄像机脱落时，画面会先被遮挡再复位

    private void Awake()
    {
        // Registering in Awake also makes CameraManager build the camera rig if it does not exist
        // yet.
        coll = GetComponent<Collider2D>();

        //摄像机马上进行初始化
        CameraManager.Instance.InitCameraTrigger(this);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        //目前需要切换相机和掉落自动下落的操作
        if (collision.CompareTag("Player"))
        {
            //由离开时触发的方向决定左右方向，比如向左离开时，方向为左
            Vector2 triggerExitDir = (collision.gameObject.transform.position - coll.bounds.center).normalized;

            //如果是相机转换判断的话：将当前正掉落的人物交给相机管理器进行判断
            if (isSwapcamera)
                CameraManager.Instance.SwapCamera(cameraOnLeft, cameraOnRight, triggerExitDir, collision.gameObject);

            //如果是重生判断的话：
            if (isFallCheck && triggerExitDir.y < 0)
            {
                //首先渐黑界面
                UIManager.Instance.ShowPanel<FadePanel>(E_UILayer.Middle);
                //停止摄像机移动
                CameraManager.Instance.StopCamera("FollowCamera");
                //复位角色与摄像机，然后渐白界面
                StartCoroutine(WaitRecovery(collision.gameObject));
            }

        }

       
    }

    /// <summary>
    /// 等待复位完成
    /// </summary>
    /// <returns></returns>
    IEnumerator WaitRecovery(GameObject obj)
    {

        //停止角色的移动
        obj.GetComponentInParent<PlayerObject>().otherCase = true;

        // Waits one unscaled second on each side of the move, so Time.timeScale does not change
        // the reset timing. The move targets the parent transform, above the collider that left
        // this trigger.
        yield return new WaitForSecondsRealtime(1.0f);

        //角色回到复位点
        obj.transform.parent.position = recoverPos;

        //转换摄像机
        CameraManager.Instance.SetCurrentCamera("FollowCamera");
         
        yield return new WaitForSecondsRealtime(1.0f);

        //恢复角色的移动
        obj.GetComponentInParent<PlayerObject>().otherCase = false;

        //渐白界面
        UIManager.Instance.HidePanel<FadePanel>(true);
    }

    
}
