// The framework calls the game is built on.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class FrameworkTests
{
    /// <summary>
    /// Covers the framework managers: keyboard and axis events, event broadcasts from MonsterTest,
    /// background music settings, JSON saving and loading, and both kinds of scene load.
    /// </summary>
    [Fact]
    public void InputSceneJsonMonsterTestAndBGMusicWork()
    {
        if (Play.Fresh(this)) return;
        Play.Start();
        EventCenter events = EventCenter.Instance;

        var keys = new List<string>();
        float horizontal = 0;
        events.AddEventListener<KeyCode>(E_EventType.E_Keyboard_Down, k => keys.Add("down " + k));
        events.AddEventListener<KeyCode>(E_EventType.E_Keyboard, k => keys.Add("held " + k));
        events.AddEventListener<KeyCode>(E_EventType.E_Keyboard_Up, k => keys.Add("up " + k));
        events.AddEventListener<float>(E_EventType.E_Input_Horizontal, v => horizontal = v);
        // J is held for two frames' worth of time and released for one. The events must be exactly
        // down, held, held, up in that order, and holding D sets the horizontal axis to 1.
        InputManager.Instance.StartOrCloseInputManager(true);
        Host.Hold(KeyCode.J);
        Host.Hold(KeyCode.D);
        Play.Run(2f / 60);
        Host.Release(KeyCode.J);
        Play.Run(1f / 60);
        Assert.Equal(new[] { "down J", "held J", "held J", "up J" }, keys);
        Assert.Equal(1, horizontal);
        // With the input manager closed, a J press adds nothing, so the count stays at 4.
        InputManager.Instance.StartOrCloseInputManager(false);
        Play.Press(KeyCode.J);
        Assert.Equal(4, keys.Count);
        Host.Release(KeyCode.D);

        MonsterTest dead = null;
        int tests = 0;
        events.AddEventListener<MonsterTest>(E_EventType.E_Monster_Dead, m => dead = m);
        events.AddEventListener(E_EventType.E_Test, () => tests++);
        // Within one frame a new MonsterTest must send E_Monster_Dead with itself and fire E_Test
        // exactly once.
        MonsterTest monster = new GameObject("Monster").AddComponent<MonsterTest>();
        Play.Run(1f / 60);
        Assert.Same(monster, dead);
        Assert.Equal(1, tests);

        // musicOpen is turned off before BGMusic is added. The new component must register as
        // Instance and start its source muted at volume 0.5.
        GameDataManager.Instance.musicData.musicOpen = false;
        GameObject speaker = new GameObject("Speaker");
        AudioSource source = speaker.AddComponent<AudioSource>();
        BGMusic bg = speaker.AddComponent<BGMusic>();
        Assert.Same(bg, BGMusic.Instance);
        Assert.Equal((true, 0.5f), (source.mute, source.volume));
        // SetIsOpen(true) unmutes the source and ChangeValue(0.8) sets its volume to 0.8.
        bg.SetIsOpen(true);
        bg.ChangeValue(0.8f);
        Assert.Equal((false, 0.8f), (source.mute, source.volume));

        JsonManager json = JsonManager.Instance;
        // SaveData writes name.json under persistentDataPath, and each JsonType must read back its
        // own file.
        json.SaveData(new MusicData { musicValue = 0.25f }, "Probe");
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Probe.json")));
        Assert.Equal(0.25f, json.LoadData<MusicData>("Probe").musicValue);
        json.SaveData(new MusicData { soundOpen = false }, "Probe2", JsonType.JsonUtility);
        Assert.False(json.LoadData<MusicData>("Probe2", JsonType.JsonUtility).soundOpen);
        // A file that was never saved must still load as MusicData with musicValue 0.5. The AIInfo
        // list must hold a single entry with an attack range x of 1.5.
        Assert.Equal(0.5f, json.LoadData<MusicData>("Missing").musicValue);
        Assert.Equal(1.5f, json.LoadData<List<AIInfo>>("AIInfo").Single().f_atk_range_x);

        var progress = new List<float>();
        int progressAtCallback = -1;
        events.AddEventListener<float>(E_EventType.E_SceneLoadChange, progress.Add);
        // The async load must report progress at least three times, never going down and ending at
        // 1. The callback must run only after the last report, so the count it saw equals the
        // final count.
        SceneMgr.Instance.LoadSceneAsyn("TestScene", () => progressAtCallback = progress.Count);
        Play.Run(0.5f);
        Assert.True(progress.Count >= 3);
        Assert.Equal(progress.OrderBy(p => p), progress);
        Assert.Equal(1, progress.Last());
        Assert.Equal(progress.Count, progressAtCallback);
        // Loading TestScene must destroy the MonsterTest from the earlier scene and still show
        // BeginPanel.
        Assert.True(monster == null);
        Assert.NotNull(Play.Panel<BeginPanel>());
        GameObject old = new GameObject("Old");
        bool? oldGoneAtCallback = null;
        // The plain LoadScene callback must already see the earlier scene's object destroyed.
        SceneMgr.Instance.LoadScene("MainMenu", () => oldGoneAtCallback = old == null);
        Play.Run(0.1f);
        Assert.True(oldGoneAtCallback);
        Play.NoErrors();
    }

    /// <summary>
    /// SafeDeactivate on a running skill deployer does not switch it off at once; it is switched
    /// off shortly afterwards, and an enemy skill still lands its hit.
    /// </summary>
    [Fact]
    public void SkillDeployersDeactivateSafely()
    {
        if (Play.Fresh(this)) return;
        Play.NewGame();
        Play.Press(KeyCode.J, 0);
        Assert.True(Play.Until(() => Play.Shown("Skill/FollowDeployer"), 0.5f));
        Play.Run(2f / 60);
        SkillDeployer sword = Play.All<SkillDeployer>().Single();
        // Right after the call the sword deployer is still active, and it must turn inactive
        // within 0.3 s.
        sword.SafeDeactivate();
        Assert.True(sword.gameObject.activeSelf);
        Assert.True(Play.Until(() => !sword.gameObject.activeSelf, 0.3f));



        Play.Face(1);
        Assert.True(Play.Until(() => Play.Shown("Enemy/WarningIcon"), 3));
        EnemySkillDeployer enemySkill = Play.All<EnemySkillDeployer>().Single();
        // The enemy skill stays active after the call, turns inactive within 0.8 s, and its hit
        // still takes the player below 100.
        enemySkill.SafeDeactivate();
        Assert.True(enemySkill.gameObject.activeSelf);
        Assert.True(Play.Until(() => !enemySkill.gameObject.activeSelf, 0.8f));
        Assert.True(Play.Stats.nowHP < 100);
        Play.NoErrors();
    }
}
