/*
 * Keeps one globally reachable background-music player. On Awake it stores itself as the shared
 * instance, takes the AudioSource on the same object and applies the saved on/off state and volume
 * from the game data. The two setters change them later.
 */
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// 背景音乐
/// </summary>
public class BGMusic : MonoBehaviour
{
    private static BGMusic instance;
    public static BGMusic Instance
    {
        get { return instance;}
    }

    private AudioSource BGMSource;

    private void Awake()
    {
        instance = this;
        BGMSource = GetComponent<AudioSource>();

        //初始化
        MusicData musicData = GameDataManager.Instance.musicData;
        SetIsOpen(musicData.musicOpen);
        ChangeValue(musicData.musicValue);

    }

    /// <summary>
    /// 背景音乐开关
    /// </summary>
    /// <param name="isOpen"></param>
    public void SetIsOpen(bool isOpen)
    {
        // Switching off mutes the source rather than stopping it, so the track keeps playing
        // silently.
        BGMSource.mute = !isOpen;
    }

    /// <summary>
    /// 背景音乐大小控制
    /// </summary>
    /// <param name="value"></param>
    public void ChangeValue(float value)
    {
        BGMSource.volume = value;
    }
}
