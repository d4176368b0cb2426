/*
 * Owns the game's camera rig, built once from a Resources prefab and kept across scenes. It holds
 * every virtual camera by name and keeps at most one active, since turning a camera on and the
 * previous one off is how a view change happens. Room triggers call SwapCamera on exit, the fall
 * reset stops and restores the follow camera, and InitVirtualCamera binds the follow camera to the
 * player and to the current map's bounds.
 */
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;

/// <summary>
/// 相机控制管理器
/// </summary>
public class CameraManager : BaseManager<CameraManager>
{
    private Transform cameraTransform;
    private CinemachineVirtualCamera currentCamera;

    private Dictionary<string, CinemachineVirtualCamera> cameraDic = new Dictionary<string, CinemachineVirtualCamera>();

    /// <summary>
    /// Private so that only BaseManager's reflection creates it; the first access to Instance
    /// therefore loads and spawns the rig.
    /// </summary>
    private CameraManager()
    {
        GameObject cameraObject = GameObject.Instantiate(Resources.Load<GameObject>("Camera/Camera"));
        cameraTransform = cameraObject.transform;

        //把虚拟相机都存到Dic中,初始化
        var cameraTemp = cameraObject.GetComponentsInChildren<CinemachineVirtualCamera>(true);
        foreach (var camera in cameraTemp)
        {
            camera.gameObject.SetActive(false);
            cameraDic[camera.name] = camera;

            //初始状态为FollowCamera
            if (camera.name == "FollowCamera")
            {
                SetCurrentCamera(camera);
            }
        }

        GameObject.DontDestroyOnLoad(cameraObject);
    }

    #region 用于地图变化后的函数


    /// <summary>
    /// 用于开始游戏
    /// </summary>
    /// <param name="cameraName"></param>
    /// <param name="player"></param>
    public void InitVirtualCamera(string cameraName, GameObject player)
    {
        // For FollowCamera, MapManager.Instance.currentMap must be set and must contain a
        // CameraBoundary child with a CompositeCollider2D, or the lookups below throw.
        if (!cameraDic.TryGetValue(cameraName, out CinemachineVirtualCamera camera))
        {
            Debug.LogError("Camera " + cameraName + " not found!");
            return;
        }

        if (cameraName == "FollowCamera")
        {
            //普通跟随摄像机需要在游戏时根据角色设定初始化摄像机的跟随和看向对象
            if (camera.Follow == null)
            {
                camera.Follow = player.transform;
                camera.LookAt = player.transform;
            }

            //普通摄像机需要根据地图改变边界碰撞体
            var cameraBoundary = MapManager.Instance.currentMap.transform.Find("CameraBoundary");

            camera.GetComponent<CinemachineConfiner2D>().m_BoundingShape2D = cameraBoundary.GetComponent<CompositeCollider2D>();
        }

        SetCurrentCamera(camera);


    }

    /// <summary>
    /// 关闭某相机
    /// </summary>
    /// <param name="cameraName"></param>
    public void StopCamera(string cameraName)
    {
        if (cameraDic.ContainsKey(cameraName))
        {
            // Only deactivates the camera. currentCamera still points at it, so the next
            // SetCurrentCamera disables it again before turning on its target.
            cameraDic[cameraName].gameObject.SetActive(false);
        }
    }

    #endregion

    #region 相机变换

    /// <summary>
    /// 交换左右相机
    /// </summary>
    /// <param name="cameraFromLeft">左相机</param>
    /// <param name="cameraFromRight">右相机</param>
    /// <param name="triggerExitDir">角色在离开触发器时的方向</param>
    /// <param name="player">角色</param>
    public void SwapCamera(CinemachineVirtualCamera cameraFromLeft, CinemachineVirtualCamera cameraFromRight, Vector2 triggerExitDir, GameObject player)
    {
        //从左向右
        if (currentCamera == cameraFromLeft && triggerExitDir.x > 0)
        {
            // Swaps only when the active camera is the one on the side being left. An exit back
            // the way the player came, or an exit while another camera is active, changes nothing.
            InitVirtualCamera(cameraFromRight.name, player);
            // Entering the right-hand room hides the TilemapFront layer, and crossing back shows
            // it again.
            MapManager.Instance.currentMap.transform.Find("TilemapFront").gameObject.SetActive(false);
        }

        //从右向左
        if (currentCamera == cameraFromRight && triggerExitDir.x < 0)
        {
            InitVirtualCamera(cameraFromLeft.name, player);
            MapManager.Instance.currentMap.transform.Find("TilemapFront").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 设置当前相机
    /// </summary>
    /// <param name="newCamera"></param>
    private void SetCurrentCamera(CinemachineVirtualCamera newCamera)
    {
        //如果当前相机不为空，则关闭当前相机
        if (currentCamera != null)
            currentCamera.gameObject.SetActive(false);

        //切换新相机
        newCamera.gameObject.SetActive(true);

        currentCamera = newCamera;
    }

    /// <summary>
    /// 设置当前相机
    /// </summary>
    /// <param name="cameraName"></param>
    public void SetCurrentCamera(string cameraName)
    {
        //如果当前相机不为空，则关闭当前相机
        if (currentCamera != null)
            currentCamera.gameObject.SetActive(false);

        //切换新相机
        cameraDic[cameraName].gameObject.SetActive(true);
        // Unlike the private overload, an unknown name throws KeyNotFoundException from the
        // dictionary indexer.
        currentCamera = cameraDic[cameraName];
    }

    #endregion

    #region 获取与初始化

    /// <summary>
    /// 根据相机名字获取相应相机
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public CinemachineVirtualCamera GetCamera(string name)
    {
        if (cameraDic.ContainsKey(name))
            return cameraDic[name];

        Debug.LogError("不存在名为" + name + "的相机");
        return null;
    }

    /// <summary>
    /// 用于初始化CameraTrigger，给予各触发器一组相机
    /// </summary>
    /// <param name="trigger"></param>
    public void InitCameraTrigger(CameraTrigger trigger)
    {
        //根据触发器的名字，拿到它们上下左右的摄像机
        if (trigger.gameObject.name == "CameraTrigger1-1")
        {
            // Only these two trigger names receive cameras here; other triggers keep whatever was
            // assigned in the inspector.
            trigger.cameraOnLeft = cameraDic["FollowCamera"];
            trigger.cameraOnRight = cameraDic["RightSmallRoomCamera"];
        }

        if (trigger.gameObject.name == "CameraTrigger1-2")
        {
            trigger.cameraOnLeft = cameraDic["FollowCamera"];
            trigger.cameraOnRight = cameraDic["LeftSmallRoomCamera"];
        }
    }
    #endregion
}
