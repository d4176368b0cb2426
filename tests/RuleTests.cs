// The rules the game rests on: events, panels, pools, resources, AI states, skill tables, data,
// music and damage.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

/// <summary>
/// Each test here first calls Play.Fresh. Outside a fresh load context, Fresh reruns the same
/// method inside one and returns true, so the rest of each body runs only in that copy, with its
/// own singletons and an empty config folder. The tests that start the game call Play.Start or
/// Play.NewGame next. The event, skill-table and data tests don't, and only touch the singletons.
/// </summary>
public class RuleTests
{
    [Fact]
    public void EventCenterKeepsOnePayloadFormPerName()
    {
        if (Play.Fresh(this)) return;
        EventCenter events = EventCenter.Instance;
        int plain = 0;
        float sum = 0;
        UnityAction<float> add = v => sum += v;
        events.AddEventListener(E_EventType.E_Test, () => plain++);
        events.AddEventListener(E_EventType.E_SceneLoadChange, add);
        // The same delegate is added twice, so it runs twice per trigger: one trigger with 2f
        // makes sum 4, while the plain listener brings plain to 1.
        events.AddEventListener(E_EventType.E_SceneLoadChange, add);
        events.EventTrigger(E_EventType.E_Test);
        events.EventTrigger(E_EventType.E_SceneLoadChange, 2f);
        Assert.Equal((1, 4f), (plain, sum));
        // Removing takes away one registration only, so the next trigger with 1f still adds 1 and
        // sum becomes 5.
        events.RemoveEventListener(E_EventType.E_SceneLoadChange, add);
        events.EventTrigger(E_EventType.E_SceneLoadChange, 1f);
        Assert.Equal(5f, sum);
        // These two triggers must pass quietly; the test fails if either one throws.
        events.EventTrigger(E_EventType.E_Pick_Thing);
        events.EventTrigger(E_EventType.E_Final_Door_Logic, 3);

        // E_Test already holds the no-payload form. Triggering it with an int, or adding an int
        // listener under that name, throws NullReferenceException, so a name keeps the payload
        // form it was first given.
        Assert.Throws<NullReferenceException>(() => events.EventTrigger(E_EventType.E_Test, 1));
        Assert.Throws<NullReferenceException>(() => events.AddEventListener<int>(E_EventType.E_Test, v => { }));
        // Clearing just this name lets it take the int form: 10 added to plain's 1 gives 11.
        events.Clear(E_EventType.E_Test);
        events.AddEventListener<int>(E_EventType.E_Test, v => plain += v);
        events.EventTrigger(E_EventType.E_Test, 10);
        Assert.Equal(11, plain);
        // Clear with no name drops every listener, so both triggers below change nothing and the
        // totals stay 11 and 5.
        events.Clear();
        events.EventTrigger(E_EventType.E_Test, 10);
        events.EventTrigger(E_EventType.E_SceneLoadChange, 1f);
        Assert.Equal((11, 5f), (plain, sum));
    }

    [Fact]
    public void UIManagerShowsHidesFadesAndCleansPanels()
    {
        if (Play.Fresh(this)) return;
        Play.Start();
        UIManager ui = UIManager.Instance;
        BeginPanel begin = Play.Panel<BeginPanel>();
        // Showing a panel that is already up returns the same instance and ignores the layer asked
        // for, so BeginPanel stays under Middle.
        Assert.Same(begin, ui.ShowPanel<BeginPanel>(E_UILayer.Top));
        Assert.Equal("Middle", begin.transform.parent.name);

        PromptPanel prompt = ui.ShowPanel<PromptPanel>(E_UILayer.Top);
        Assert.Equal("Top", prompt.transform.parent.name);
        // Hiding without a fade takes the panel out of the manager at once, but Unity destroys the
        // object only after the frame. That is why one frame runs before the overloaded null
        // check.
        ui.HidePanel<PromptPanel>();
        Assert.Null(ui.GetPanel<PromptPanel>());
        Play.Run(1f / 60);
        Assert.True(prompt == null);

        SettingPanel settings = ui.ShowPanel<SettingPanel>();
        // 0.2 s is enough for the fade-in to reach full alpha.
        Play.Run(0.2f);
        Assert.Equal(1, settings.GetComponent<CanvasGroup>().alpha);
        // With a fade, the panel leaves the manager at once, so the next ShowPanel builds a new
        // instance while the old one fades out. The assertions need the old one part-faded after
        // 0.05 s and destroyed by 0.15 s.
        ui.HidePanel<SettingPanel>(true);
        Assert.Null(ui.GetPanel<SettingPanel>());
        Assert.NotSame(settings, ui.ShowPanel<SettingPanel>());
        Play.Run(0.05f);
        Assert.InRange(settings.GetComponent<CanvasGroup>().alpha, 0.1f, 0.9f);
        Play.Run(0.1f);
        Assert.True(settings == null);

        ui.ShowPanel<PromptPanel>();
        FadePanel fade = ui.ShowPanel<FadePanel>(E_UILayer.System);
        InfoPanel info = ui.ShowPanel<InfoPanel>(E_UILayer.System);
        LoadPanel load = ui.ShowPanel<LoadPanel>();
        // CleanPanel keeps the named panel plus FadePanel and InfoPanel, and drops the others
        // shown here: BeginPanel, SettingPanel and PromptPanel.
        ui.CleanPanel<LoadPanel>();
        Assert.Null(ui.GetPanel<BeginPanel>());
        Assert.Null(ui.GetPanel<SettingPanel>());
        Assert.Null(ui.GetPanel<PromptPanel>());
        Assert.Equal(new BasePanel[] { load, fade, info }, new BasePanel[] { ui.GetPanel<LoadPanel>(), ui.GetPanel<FadePanel>(), ui.GetPanel<InfoPanel>() });
        Play.Run(1f / 60);
        Assert.True(begin == null);
        // After one frame, only the three kept panels are left in the scene.
        Assert.Equal(3, Play.All<BasePanel>().Count());
    }

    [Fact]
    public void PoolReusesIdleObjectsUpToMaxNum()
    {
        if (Play.Fresh(this)) return;
        Play.Start();
        PoolMgr pool = PoolMgr.Instance;
        const string path = "Enemy/WarningIcon";
        GameObject a = pool.GetObj(path);
        Assert.Equal(path, a.name);
        // Pushing the same object twice must store it only once: a comes back on the first GetObj,
        // and the second GetObj builds a new object.
        pool.PushObj(a);
        pool.PushObj(a);
        Assert.False(a.activeSelf);
        Assert.Same(a, pool.GetObj(path));
        Assert.True(a.activeSelf);
        GameObject b = pool.GetObj(path);
        Assert.NotSame(a, b);

        // A maxNum of 1 caps the idle objects kept for this name. a fills the one place, so b is
        // destroyed at frame end and a stays inactive.
        a.AddComponent<PoolObj>().maxNum = 1;
        b.AddComponent<PoolObj>().maxNum = 1;
        pool.PushObj(a);
        pool.PushObj(b);
        Play.Run(1f / 60);
        Assert.True(b == null);
        Assert.False(a.activeSelf);

        // A pooled object destroyed from outside must be passed over, so GetObj then returns a
        // live, active object.
        UnityEngine.Object.Destroy(a);
        Play.Run(1f / 60);
        GameObject c = pool.GetObj(path);
        Assert.True(c != null && c.activeSelf);
        pool.PushObj(c);
        // ClearPool destroys what sits idle and forgets it; a later GetObj still works and builds
        // a new object.
        pool.ClearPool();
        Play.Run(1f / 60);
        Assert.True(c == null);
        Assert.True(pool.GetObj(path) != null);
    }

    [Fact]
    public void ResMgrCallsBackAtOnceWhenLoadedAndTogetherWhenInFlight()
    {
        if (Play.Fresh(this)) return;
        Play.Start();
        ResMgr res = ResMgr.Instance;
        GameObject door = res.Load<GameObject>("Interactable/Door");
        Assert.NotNull(door);
        GameObject now = null;
        // Once an asset is loaded, LoadAsync calls back before it returns, with the same object.
        res.LoadAsync<GameObject>("Interactable/Door", g => now = g);
        Assert.Same(door, now);

        var chests = new List<GameObject>();
        // Two requests for a path still in flight share one load. No callback runs until a frame
        // passes; then both get the same object, which Load also returns from then on.
        res.LoadAsync<GameObject>("Interactable/Chest", chests.Add);
        res.LoadAsync<GameObject>("Interactable/Chest", chests.Add);
        Assert.Empty(chests);
        Play.Run(1f / 60);
        Assert.Equal(2, chests.Count);
        Assert.NotNull(chests[0]);
        Assert.Same(chests[0], chests[1]);
        Assert.Same(chests[0], res.Load<GameObject>("Interactable/Chest"));

        var keys = new List<GameObject>();
        // A synchronous Load of a path whose async load is pending completes the pending request
        // at once with that object. The next two frames must not call it a second time.
        res.LoadAsync<GameObject>("Interactable/Key", keys.Add);
        GameObject key = res.Load<GameObject>("Interactable/Key");
        Assert.Equal(new[] { key }, keys);
        Play.Run(2f / 60);
        Assert.Single(keys);
        // The same path asked for as another type gives null rather than the GameObject already
        // held.
        Assert.Null(res.Load<AudioClip>("Interactable/Key"));

        bool called = false;
        // A path that doesn't exist still calls back, with null, and must log no error.
        res.LoadAsync<GameObject>("Nowhere", g => called = g == null);
        Play.Run(1f / 60);
        Assert.True(called);
        Play.NoErrors();
    }

    /// <summary>
    /// Reads the enemy's private aiLogic, then that object's private nowState, through reflection.
    /// It drops the first seven characters of the state's type name, so a type named by a
    /// seven-character prefix plus Patrol reads as Patrol.
    /// </summary>
    static string State(EnemyObject enemy)
    {
        object logic = typeof(EnemyObject).GetField("aiLogic", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(enemy);
        return typeof(AILogic).GetField("nowState", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(logic).GetType().Name.Substring(7);
    }

    [Fact]
    public void AIGoesPatrolMoveAtkMoveBackPatrolWithItsWaits()
    {
        if (Play.Fresh(this)) return;
        Play.NewGame();
        EnemyObject enemy = Play.Enemy(1);
        var states = new List<string> { State(enemy) };
        var entered = new Dictionary<string, float>();
        var warnings = new List<float>();
        float backX = 0, backStill = 0;
        // Each frame, this notes any state change with its time and any frame where the warning
        // icon appears after being absent. While in Back, it also tracks how long the enemy has
        // stood within 0.01 of where it was when the state last changed.
        void Watch(float seconds)
        {
            for (int i = 0; i < seconds * 60; i++)
            {
                bool warned = Play.Shown("Enemy/WarningIcon");
                Play.Run(1f / 60);
                if (!warned && Play.Shown("Enemy/WarningIcon")) warnings.Add(Time.time);
                string state = State(enemy);
                if (state != states.Last()) { states.Add(state); entered[state] = Time.time; backX = enemy.transform.position.x; }
                if (state == "Back" && Mathf.Abs(enemy.transform.position.x - backX) < 0.01f) backStill = Time.time - entered["Back"];
            }
        }
        Watch(1);
        // With the player 3 to its right, the enemy goes from Patrol to Move to Atk. Moving the
        // player back to the origin sends it through Move and Back to Patrol.
        PlayerObject.player.transform.position = enemy.transform.position + 3 * Vector3.right;
        Watch(5);
        PlayerObject.player.transform.position = Vector3.zero;
        Watch(4);
        Assert.Equal(new[] { "Patrol", "Move", "Atk", "Move", "Back", "Patrol" }, states);
        Assert.True(warnings.Count >= 2);
        // The first warning comes 0.5 to 0.7 s after Atk begins, and the next one 1.5 to 2.6 s
        // later. The enemy waits about one second in Back before walking.
        Assert.InRange(warnings[0] - entered["Atk"], 0.5f, 0.7f);
        Assert.InRange(warnings[1] - warnings[0], 1.5f, 2.6f);
        Assert.InRange(backStill, 0.9f, 1.1f);
        Play.NoErrors();
    }

    [Fact]
    public void SkillImpactsSplitIntoBeginHitAndEndLists()
    {
        if (Play.Fresh(this)) return;
        // The table rows are split when a SkillProperty is built: row 5 has only hit impacts, and
        // row 12 has one begin impact and one hit impact.
        var sword = new SkillProperty(5);
        Assert.Empty(sword.impactBegin);
        Assert.Equal(new[] { E_Impact_Type.Make_Damage, E_Impact_Type.Get_Mana, E_Impact_Type.Get_SP }, sword.impactHit);
        Assert.Empty(sword.impactEnd);
        var dodge = new SkillProperty(12);
        Assert.Equal(new[] { E_Impact_Type.Dodge }, dodge.impactBegin);
        Assert.Equal(new[] { E_Impact_Type.Time_SlowDown }, dodge.impactHit);
        Assert.Equal((E_Skill_Selector_Type.Circle, E_Attack_Time_Type.Mutiple), (dodge.selectorType, dodge.attackTimeType));

        // The row is changed before the build, so the new string is what gets split. Entries are
        // separated by ';', and the trailing empty entry must be skipped. In each pair the first
        // number picks the impact and the second picks the list: 0,1 goes to begin, 2,2 to hit,
        // and 3,3 then 7,3 to end, in that order.
        GameDataManager.Instance.skillInfoDic[1].f_impact_Type = "0,1;2,2;3,3;7,3;";
        var dash = new SkillProperty(1);
        Assert.Equal(new[] { E_Impact_Type.Cost_Mana }, dash.impactBegin);
        Assert.Equal(new[] { E_Impact_Type.Make_Damage }, dash.impactHit);
        Assert.Equal(new[] { E_Impact_Type.Get_SP, E_Impact_Type.Time_SlowDown }, dash.impactEnd);
    }

    [Fact]
    public void GameDataManagerLoadsTablesAndKeepsThreeSlots()
    {
        if (Play.Fresh(this)) return;
        // The first use of Instance loads the tables. All three player slots exist with their
        // defaults even though no save file is there yet.
        GameDataManager data = GameDataManager.Instance;
        Assert.Equal(Enumerable.Range(1, 12), data.skillInfoDic.Keys.OrderBy(k => k));
        Assert.Equal(new[] { 1001, 1002 }, data.mapInfoDic.Keys.OrderBy(k => k));
        Assert.Equal(100, data.playerLevelInfoDic[1].f_hp);
        Assert.All(data.enemyInfoDic.Values, e => Assert.Equal("104", e.f_dropThing));
        Assert.Equal(new[] { 1, 2, 3 }, data.playerDataDic.Keys.OrderBy(k => k));
        Assert.All(data.playerDataDic.Values, p => Assert.Equal(("0-0", 0), (p.playerStage, p.objectInteract.Count)));
        Assert.False(data.CheckPlayerDataExists("PlayerData3"));
        Assert.Equal((true, true, 0.5f, 0.5f), (data.musicData.musicOpen, data.musicData.soundOpen, data.musicData.musicValue, data.musicData.soundValue));

        data.playerDataDic[3].keyNum = 2;
        data.playerDataDic[3].playerPositionX = -12.5f;
        data.playerDataDic[3].enemyHasDeadBeforeRefresh.Add(3);
        // SavePlayerData writes one slot only: PlayerData3 now exists, while PlayerData1 still
        // doesn't.
        data.SavePlayerData(3);
        data.musicData.soundValue = 0.75f;
        data.SaveMusicData();
        Assert.True(data.CheckPlayerDataExists("PlayerData3"));
        Assert.False(data.CheckPlayerDataExists("PlayerData1"));
        // Restart runs SlotsReadBack in a new context with the same config folder, so its fresh
        // GameDataManager has to read these values back.
        Play.Restart(this, nameof(SlotsReadBack));
    }

    /// <summary>
    /// This runs only through Restart. Slot 3 and the sound volume come back as saved, and slot 1
    /// keeps its defaults.
    /// </summary>
    void SlotsReadBack()
    {
        GameDataManager data = GameDataManager.Instance;
        PlayerData slot = data.playerDataDic[3];
        Assert.Equal((2, -12.5f, 3), (slot.keyNum, slot.playerPositionX, slot.enemyHasDeadBeforeRefresh.Single()));
        Assert.Equal(0, data.playerDataDic[1].keyNum);
        Assert.Equal(0.75f, data.musicData.soundValue);
    }

    [Fact]
    public void MusicManagerSwitchesTracksAndRecyclesSounds()
    {
        if (Play.Fresh(this)) return;
        Play.Start();
        MusicManager music = MusicManager.Instance;
        AudioSource bg = Play.Music;
        // Asking for the track that is already set, while it is paused, doesn't resume it.
        music.PauseBGMusic();
        music.PlayBGMusic("MainMenu");
        Assert.False(bg.isPlaying);
        // A new track takes the stored volume, is muted when music is off, and plays looped.
        GameDataManager.Instance.musicData.musicValue = 0.3f;
        GameDataManager.Instance.musicData.musicOpen = false;
        music.PlayBGMusic("Right");
        Assert.Equal(("Right", true, true, 0.3f, true), (bg.clip.name, bg.isPlaying, bg.loop, bg.volume, bg.mute));
        // SwapMusic picks a track from the direction: (0.7, -0.7) gives Bottom, and a zero vector
        // leaves Bottom playing.
        music.SwapMusic("Bottom", "MainMenu", new Vector2(0.7f, -0.7f));
        Assert.Equal("Bottom", bg.clip.name);
        music.SwapMusic("Bottom", "MainMenu", Vector2.zero);
        Assert.Equal("Bottom", bg.clip.name);

        AudioSource loop = null;
        music.PlaySound("Door Open 1", true, true, s => loop = s);
        Assert.Equal("Door Open 1", loop.clip.name);
        Play.Run(0.5f);
        Assert.True(loop.isPlaying && loop.gameObject.activeSelf);
        // StopSound deactivates the source and clears its clip, and the next PlaySound gets this
        // same source back.
        music.StopSound(loop);
        Assert.False(loop.gameObject.activeSelf);
        Assert.Null(loop.clip);

        AudioSource once = null;
        music.PlaySound("Chest Open 1", false, true, s => once = s);
        Assert.Same(loop, once);
        // Volume and mute changes reach sources that are already playing.
        music.ChangeSoundValue(0.2f);
        music.SetSoundOpen(false);
        Assert.Equal((0.2f, true), (once.volume, once.mute));
        // A sound that doesn't loop is put away the same way once its clip ends.
        Play.Run(0.3f);
        Assert.False(once.gameObject.activeSelf);
        Assert.Null(once.clip);

        music.PlaySound("Door Open 1", true, true);
        // After ClearSound, no sound object is left in the scene.
        music.ClearSound();
        Assert.False(Play.Shown("Sound/soundObj"));
        AudioSource waiting = null;
        // With false as the third argument, the callback comes later. Even with a ClearSound in
        // between, the source it hands over is the same one the next looping sound gets, now
        // carrying Chest Open 1.
        music.PlaySound("Sword Blocked 1", false, false, s => waiting = s);
        music.ClearSound();
        music.PlaySound("Chest Open 1", true, true, s => loop = s);
        Play.Run(0.1f);
        Assert.Same(waiting, loop);
        Assert.Equal("Chest Open 1", loop.clip.name);
        Play.NoErrors();
    }

    [Fact]
    public void SelectorsCentreCirclesAndSectorsOnTheOffsetTheCasterFaces()
    {
        if (Play.Fresh(this)) return;
        PlayerObject player = Play.NewGame();
        SkillProperty skill = player.GetComponent<SkillManager>().skills[2];
        EnemyObject enemy = Play.Enemy(1);
        // Sets the skill's selector, range string and facing (flipX true means left). It then puts
        // the enemy the given distance ahead on the facing side and asks AttackSelector whether
        // the enemy is picked.
        bool Hits(E_Skill_Selector_Type type, string range, bool left, float ahead)
        {
            (skill.selectorType, skill.checkRange, player.roleSprite.flipX) = (type, range, left);
            enemy.transform.position = player.transform.position + Vector3.right * (left ? -ahead : ahead);
            return new AttackSelector().CheckAttackSelector(skill, player.transform).Contains(enemy);
        }
        // Both facings must give the same results, so the shape's offset follows the way the
        // caster faces. A circle hits at 3 ahead and misses at 0.5; a sector hits at 2.3 ahead and
        // misses at 1.
        foreach (bool left in new[] { false, true })
        {
            Assert.True(Hits(E_Skill_Selector_Type.Circle, "3,0,0.5", left, 3));
            Assert.False(Hits(E_Skill_Selector_Type.Circle, "3,0,0.5", left, 0.5f));
            Assert.True(Hits(E_Skill_Selector_Type.Sector, "2,2,3,45", left, 2.3f));
            Assert.False(Hits(E_Skill_Selector_Type.Sector, "2,2,3,45", left, 1));
        }
    }

    [Fact]
    public void DamageIsAttackTimesRatioMinusDefenceButAtLeastOne()
    {
        if (Play.Fresh(this)) return;
        PlayerObject player = Play.NewGame();
        // With player defence at 50, each enemy hit below falls to the minimum of 1, taking HP
        // from 100 to 99.
        player.property.def = 50;
        EnemyObject enemy = Play.Face(1);
        enemy.property.def = 5;
        // The Alpha2 skill takes the enemy's 30 HP down by 20 raw damage minus 5 defence, leaving
        // 15.
        Play.Press(KeyCode.Alpha2, 1);
        Assert.Equal(30 - (20 - 5), enemy.property.nowHP);
        enemy.property.def = 50;
        // With defence 50, the J attack's raw damage minus defence drops below 1, so it deals 1
        // and 15 becomes 14.
        Play.Press(KeyCode.J, 0.4f);
        Assert.Equal(14, enemy.property.nowHP);

        foreach (int kind in new[] { 1, 2 })
        {
            Play.Face(kind);
            Play.Stats.nowHP = 100;
            Assert.True(Play.Until(() => Play.Stats.nowHP < 100, 3));
            Assert.Equal(99, Play.Stats.nowHP);
        }
        Play.NoErrors();
    }
}
