/*
 * Plays background music on one persistent AudioSource and sound effects on pooled AudioSources.
 * The music source is created on first use, kept across scene loads, and not restarted when asked
 * for the track already playing. Each sound takes a source from PoolMgr and is tracked in
 * soundList. Update, which the constructor hooks into MonoMgr, returns finished sources to the
 * pool. Mute and volume are read from GameDataManager.musicData each time music or a sound starts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;


public class MusicManager : BaseManager<MusicManager>
{
    //背景音乐组件
    private AudioSource bgMusic;
    /// <summary>
    /// Name of the last track started; PlayBGMusic returns early when asked for it again.
    /// </summary>
    private string currentMusic;

    //存储了 当前场景中的音效组件 这样就能记录音效组件 方便进行暂停 和 播放
    private List<AudioSource> soundList = new List<AudioSource>();

    private MusicManager() 
    { 
        MonoMgr.Instance.AddUpdateListener(Update);
    }

    private void Update()
    {
        //检测 音效是否播放结束 自动回收
        for (int i = soundList.Count - 1; i >= 0; --i)
        {
            // Walks backward so that RemoveAt does not shift items not yet visited. Any tracked
            // source whose isPlaying is false is recycled, whether it finished or was paused; one
            // still waiting for its clip to load is kept. Clearing clip first drops the reference.
            if (!soundList[i].isPlaying && soundList[i].clip != null)
            {
                //解除音频文件占用
                soundList[i].clip = null;
                //放回到缓存池
                PoolMgr.Instance.PushObj(soundList[i].gameObject);
                //移除
                soundList.RemoveAt(i);
            }
        }
    }

    //播放背景音乐
    public void PlayBGMusic(string name)
    {
        //背景音乐组件如果没有音乐实例对象 先得到一个
        if(bgMusic == null)
        {
            GameObject obj = new GameObject();
            obj.name = "BGMusic";

            Object.DontDestroyOnLoad(obj);
            bgMusic = obj.AddComponent<AudioSource>();
        }

        // Asking for the current track again neither restarts it nor reapplies the settings.
        if(currentMusic != null && currentMusic == name)
        {
            return;
        }

        //有音乐组件 设置音乐片段 才能播放
        bgMusic.clip = Resources.Load<AudioClip>("Music/"+name);
        //设置循环播放
        bgMusic.loop = true;
        //播放背景音乐
        bgMusic.Play();

        currentMusic = name;

        // Settings are applied after Play, so each new track picks up the saved mute and volume;
        // for example, musicValue 0.5 gives volume 0.5.
        MusicData musicData = GameDataManager.Instance.musicData;
        SetBGMusicOpen(musicData.musicOpen);
        ChangeBGMusicValue(musicData.musicValue);
    }

    //停止背景音乐
    public void StopBGMusic()
    {
        if(bgMusic == null)
        {
            return;
        }
        bgMusic.Stop();
    }

    //暂停背景音乐
    public void PauseBGMusic()
    {
        if (bgMusic == null)
        {
            return;
        }
        bgMusic.Pause();
    }

    //设置背景音乐开关
    public void SetBGMusicOpen(bool isOpen)
    {
        if(bgMusic == null)
        {
            return;
        }
        bgMusic.mute = !isOpen;
    }

    //设置背景音乐大小
    public void ChangeBGMusicValue(float value)
    {
        if(bgMusic == null)
        {
            return;
        }
        bgMusic.volume = value;
    }

    //播放音效
    public void PlaySound(string soundName, bool isLoop = false,bool isSync = false, UnityAction<AudioSource> callBack = null)
    {
        //为了动态创建的 音效可以进行控制 需要 找到对应的播放音效的 组件 进行管理
        //为了让这个组件 
        //1.可以被外部 依附物体 主要用于 3D音效
        //2.可以独立 用于2D音效
        //因此 可以考虑 使用 用空物体 来 装载 音效组件
        //得到音频声音播放组件
        AudioSource source = PoolMgr.Instance.GetObj("Sound/soundObj").GetComponent<AudioSource>();
        //如果 要播放新的音效 就 停止当前正在播放的音效
        source.Stop();
        //加载音频资源片段
        if (isSync)
        {
            // Loads "Sound/" + soundName, so "Jump" would load Sound/Jump. This synchronous path
            // sets the clip before Play; with isSync false the clip is set, and played, in the load
            // callback instead, unless the source was recycled or given another clip meanwhile.
            source.clip = ResMgr.Instance.Load<AudioClip>("Sound/" + soundName);
        }
        else
        {
            ResMgr.Instance.LoadAsync<AudioClip>("Sound/" + soundName, (resClip) =>
            {
                if (source == null || !source.gameObject.activeSelf || source.clip != null)
                    return;
                source.clip = resClip;
                source.Play();
            });
        }
        //设置是否循环
        source.loop = isLoop;
        //播放音效
        source.Play();

        // 加到列表中 为了控制是否能继续继续播放的功能
        if (!soundList.Contains(source))
        {
            // Contains keeps the same source from being listed twice.
            soundList.Add(source);
        }

        //有时候 我们希望 拿到音效组件后做一些事情
        if(callBack != null)
        {
            callBack(source);
        }

        // Runs after callBack, so any mute or volume set inside the callback is overwritten from
        // musicData.
        MusicData musicData = GameDataManager.Instance.musicData;
        source.mute = !musicData.soundOpen;
        source.volume = musicData.soundValue;
    }

    public void StopSound(AudioSource source)
    {
        // Sources not in soundList, including ones already recycled, are ignored.
        if (soundList.Contains(source))
        {
            //停止播放
            source.Stop();
            soundList.Remove(source);

            //解除占用
            source.clip = null;
            //放回缓存池
            PoolMgr.Instance.PushObj(source.gameObject);
        }
    }

    /// <summary>
    /// Affects only the sounds tracked now. Later PlaySound calls read musicData.soundValue, so
    /// that field must also change for the setting to last.
    /// </summary>
    public void ChangeSoundValue(float value)
    {
        for (int i = 0; i < soundList.Count; i++)
        {
            soundList[i].volume = value;
        }
    }

    /// <summary>
    /// Like ChangeSoundValue, this reaches only current sounds; new ones take musicData.soundOpen.
    /// </summary>
    public void SetSoundOpen(bool isOpen)
    {
        for(int i = 0; i < soundList.Count; i++)
        {
            soundList[i].mute = !isOpen;
        }
    }

    /// <summary>
    /// 清空音效
    /// </summary>
    public void ClearSound()
    {
        // Returns every tracked source to the pool and empties the list only after the loop, so
        // indexes stay valid throughout.
        for (int i = 0; i < soundList.Count; i++)
        {
            soundList[i].Stop();
            soundList[i].clip =  null;
            PoolMgr.Instance.PushObj(soundList[i].gameObject);
        }
        soundList.Clear();
    }

    //初始化触发器的音乐分布
    public void InitMusicTrigger(MusicTrigger trigger)
    {
        //对不同trigger的音乐分布进行初始化
        if(trigger.gameObject.name == "MusicTrigger1-1")
        {
            // Tracks are picked by the trigger object's exact name. Triggers with any other name
            // keep their own values.
            trigger.musicOnLeft = "Bottom";
            trigger.musicOnRight = "MainMenu";
        }
        if (trigger.gameObject.name == "MusicTrigger1-2")
        {
            trigger.musicOnLeft = "MainMenu";
            trigger.musicOnRight = "Bottom";
        }
        if (trigger.gameObject.name == "MusicTrigger1-3")
        {
            trigger.musicOnLeft = "Right";
            trigger.musicOnRight = "MainMenu";
        }
    }
    //进行切换背景音乐
    public void SwapMusic(string musicOnLeft,string musicOnRight, Vector2 triggerExitDir)
    {
        // Both checks run, so a diagonal exit such as (1, -1) starts musicOnRight and then
        // musicOnLeft, leaving left playing. An exit of (0, 0) changes nothing.
        if (triggerExitDir.x > 0 || triggerExitDir.y > 0)
        {
            PlayBGMusic(musicOnRight);
        }
        if (triggerExitDir.x < 0 || triggerExitDir.y < 0)
        {
            PlayBGMusic(musicOnLeft);
        }
    }
} 
