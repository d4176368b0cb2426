// The things in the level (book, chest, keys, doors, triggers) and sound.
using System.Linq;
using Cinemachine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test starts the game and moves the player with Place, Walk and key presses. It checks the
/// level through MapManager's current map and the live camera.
/// </summary>
public class WorldTests
{
    static GameObject Map => MapManager.Instance.currentMap;
    /// <summary>
    /// This is the shape the live camera's confiner keeps it inside; it throws when no virtual
    /// camera is on.
    /// </summary>
    static Collider2D Bounds => Play.Camera.GetComponent<CinemachineConfiner2D>().m_BoundingShape2D;

    [Fact]
    public void SkillBookUnlocksWallClimbingAndWallJumpsAndESwitchesIt()
    {
        if (Play.Fresh(this)) return;
        PlayerObject player = Play.NewGame();
        // At x 6, F takes the skill book, which turns wall climbing on and leaves no
        // InteractableChest with id 105.
        Play.Place(6);
        Play.Press(KeyCode.F);
        Assert.True(player.CanOnWall);
        Assert.DoesNotContain(Play.All<InteractableChest>(), c => c.id == 105);

        // Jumping from 22.5 while holding D reaches the wall. The height then holds within two
        // decimals for 0.5 s as the player clings, W climbs more than 0.5 higher, and jumping off
        // brings x back below 23.
        Play.Place(22.5f);
        Host.Hold(KeyCode.D);
        Play.Press(KeyCode.Space, 0.3f);
        float y = player.transform.position.y;
        Assert.True(y > 0.1f);
        Play.Run(0.5f);
        Assert.Equal(y, player.transform.position.y, 2);
        Host.Hold(KeyCode.W);
        Play.Run(0.4f);
        Host.Release(KeyCode.W);
        Assert.True(player.transform.position.y > y + 0.5f);
        Play.Press(KeyCode.Space, 0.25f);
        Host.Release(KeyCode.D);
        Assert.True(player.transform.position.x < 23);
        Play.Run(1);

        // E switches the ability off, so the same jump ends on the ground instead of on the wall;
        // pressing E again turns it back on.
        Play.Press(KeyCode.E);
        Assert.False(player.CanOnWall);
        Host.Hold(KeyCode.D);
        Play.Press(KeyCode.Space, 1.2f);
        Host.Release(KeyCode.D);
        Assert.True(player.physicCheck.isGround);
        Play.Press(KeyCode.E);
        Assert.True(player.CanOnWall);
        Play.NoErrors();
    }

    [Fact]
    public void ChestDropsPickupsThatRestoreHpMpAndSpWithPopups()
    {
        if (Play.Fresh(this)) return;
        PlayerObject player = Play.NewGame();
        // HP and mana start at 50 so the pickups show their effect. The chest at 3 drops three,
        // each adding 30, giving 80 HP, 80 mana and 30 SP. A popup names each item and is gone
        // after 2 s.
        Play.Stats.nowHP = 50;
        Play.Stats.nowMana = 50;
        Play.Place(3);
        Play.Press(KeyCode.F);
        Assert.Equal(3, Play.All<PickThingObject>().Count());
        Assert.Contains(101, player.objectHasBeenInteract);
        Assert.True(Play.Until(() => Play.Stats.nowHP == 80, 2));
        Play.Run(0.5f);
        Assert.Equal((80, 80, 30), (Play.Stats.nowHP, Play.Stats.nowMana, Play.Stats.nowSP));
        Assert.Empty(Play.All<PickThingObject>());
        Assert.Equal(new[] { "法力药水", "生命药水", "能量药水" }, Play.All<Text>().Where(t => t.name == "txtPopUp").Select(t => t.text).OrderBy(t => t));
        FightPanel hud = Play.Panel<FightPanel>();
        Assert.Equal((0.8f, 0.4f, 0.3f), (hud.imgHPTop.fillAmount, hud.imgMPTop.fillAmount, hud.imgSPTop.fillAmount));
        Play.Run(2);
        Assert.DoesNotContain(Play.All<Text>(), t => t.name == "txtPopUp");
        Play.NoErrors();
    }

    [Fact]
    public void KeyAddsAKeyWithItsMessageAndTheSkillBookShowsItsOwn()
    {
        if (Play.Fresh(this)) return;
        PlayerObject player = Play.NewGame();
        // An enemy left with 5 HP dies to one J attack and drops the key as chest 104. Picking it
        // up with F raises the count, hides the key and shows the count out of 3.
        Play.Face(1).property.nowHP = 5;
        Play.Press(KeyCode.J, 1);
        InteractableChest key = Play.All<InteractableChest>().Single(c => c.id == 104);
        Play.Place(key.transform.position.x);
        Play.Press(KeyCode.F);
        Assert.Equal(1, player.keyNum);
        Assert.False(key.gameObject.activeSelf);
        Assert.Equal("已获得钥匙 (1/3)", Play.Text("txtCurrentKeyNum"));

        // The skill book at 6 writes its own message to the same text.
        Play.Place(6);
        Play.Press(KeyCode.F);
        Assert.StartsWith("已习得技能 攀爬和墙跳。", Play.Text("txtCurrentKeyNum"));
        Play.NoErrors();
    }

    [Fact]
    public void DoorsSwapTheMapsMoveThePlayerAndRebindTheCamera()
    {
        if (Play.Fresh(this)) return;
        PlayerObject player = Play.NewGame();
        GameObject map1001 = Map;
        Play.Place(-3);
        // During the change, a FadePanel is up and no camera is on. Afterwards map 1002 is
        // current, 1001 is only deactivated, the player stands near 104, and the camera is bound
        // to the new map's CameraBoundary.
        Play.Press(KeyCode.F, 0.5f);
        Assert.NotNull(Play.Panel<FadePanel>());
        Assert.Null(Play.Camera);
        Play.Run(2.5f);
        Assert.Equal("Map1002(Clone)", Map.name);
        Assert.False(map1001.activeSelf);
        Assert.Equal(104, player.transform.position.x, 1);
        Assert.Equal("FollowCamera", Play.Camera.name);
        Assert.Same(Map.transform.Find("CameraBoundary").GetComponent<CompositeCollider2D>(), Bounds);
        Assert.Null(Play.Panel<FadePanel>());

        // Going back through the other door reuses the kept 1001 object and puts the player near
        // -1.
        Play.Walk(KeyCode.A, 0.65f);
        Play.Press(KeyCode.F, 3);
        Assert.Same(map1001, Map);
        Assert.True(map1001.activeSelf);
        Assert.Equal(-1, player.transform.position.x, 1);
        Assert.Same(map1001.transform.Find("CameraBoundary").GetComponent<CompositeCollider2D>(), Bounds);
        Assert.Equal(2, Play.All<InteractableDoor>().Count());
        Play.NoErrors();
    }

    [Fact]
    public void FinalDoorNeedsThreeKeys()
    {
        if (Play.Fresh(this)) return;
        PlayerObject player = Play.NewGame();
        player.keyNum = 2;
        Play.Place(-6);
        // With two keys, the door gives the shortage message and opens no FinalPanel.
        Play.Press(KeyCode.F);
        Assert.Equal("寻找三把钥匙吧。你的钥匙不足 (2/3)", Play.Text("txtCurrentKeyNum"));
        Assert.Null(Play.Panel<FinalPanel>());

        player.keyNum = 3;
        // Moving out to -9 and back brings the player into the door's reach again before the
        // second press.
        Play.Place(-9);
        Play.Place(-6);
        Play.Press(KeyCode.F);
        Assert.Equal("拿下！后面没活了", Play.Panel<FinalPanel>().txtTitle.text);
        Play.NoErrors();
    }

    [Fact]
    public void CameraTriggerSwapsRoomsAndTheFallTriggerRecoversThePlayer()
    {
        if (Play.Fresh(this)) return;
        PlayerObject player = Play.NewGame();
        GameObject front = Map.transform.Find("TilemapFront").gameObject;
        // Walking right into the small room swaps to its camera and hides TilemapFront; walking
        // back restores both.
        Play.Walk(KeyCode.D, 2.7f);
        Assert.Equal("RightSmallRoomCamera", Play.Camera.name);
        Assert.False(front.activeSelf);
        Play.Walk(KeyCode.A, 0.6f);
        Assert.Equal("FollowCamera", Play.Camera.name);
        Assert.True(front.activeSelf);

        // Walking off the left edge at -9 drops the player below -5. A fade then runs with no
        // camera on, and puts the player back at (-9, 0) under the follow camera.
        Play.Place(-9);
        Play.Walk(KeyCode.A, 0.6f);
        Assert.True(Play.Until(() => Play.Panel<FadePanel>() != null, 2));
        Assert.Null(Play.Camera);
        Assert.True(player.transform.position.y < -5);
        Assert.True(Play.Until(() => Play.Panel<FadePanel>() == null, 4));
        Assert.Equal(-9, player.transform.position.x, 1);
        Assert.Equal(0, player.transform.position.y, 1);
        Assert.Equal("FollowCamera", Play.Camera.name);
        Play.NoErrors();
    }

    [Fact]
    public void MusicTriggerSwapsTheMusicByExitDirection()
    {
        if (Play.Fresh(this)) return;
        Play.NewGame();
        Assert.Equal("MainMenu", Play.Music.clip.name);
        // Leaving the trigger leftward from 12 plays Bottom, and leaving it rightward brings
        // MainMenu back.
        Play.Place(12);
        Play.Walk(KeyCode.A, 0.6f);
        Assert.Equal("Bottom", Play.Music.clip.name);
        Assert.True(Play.Music.isPlaying);
        Play.Walk(KeyCode.D, 0.6f);
        Assert.Equal("MainMenu", Play.Music.clip.name);
        Play.NoErrors();
    }

    [Fact]
    public void SoundsComeFromThePoolGoBackAndFollowTheSettings()
    {
        if (Play.Fresh(this)) return;
        Play.Start();
        // Single also requires that there is only one sound object, so the click after the prompt
        // must reuse the pooled source rather than add another.
        AudioSource Sound() => Play.All<AudioSource>().Single(s => s.name == "Sound/soundObj");
        Assert.True(Host.Click("btnPrompt"));
        AudioSource source = Sound();
        Assert.Equal((0.5f, false), (source.volume, source.mute));
        Play.Run(0.1f);
        // The click sound is checked here but asserted last, so the other checks still report
        // first.
        bool heard = Play.heard.Contains("Click - Activate 5");
        Play.Run(0.5f);
        Assert.False(source.gameObject.activeSelf);
        Assert.True(Host.Click("btnClose"));
        Assert.Same(source, Sound());

        Play.Run(0.5f);
        Play.Click("btnSetting");
        // The slider and toggle change the settings that the next sound takes up: volume 0.3 and
        // muted.
        Host.SetSlider("sliderSound", 0.3f);
        Host.SetToggle("togSound", false);
        Play.Run(0.5f);
        Assert.True(Host.Click("btnClose"));
        Assert.Equal((0.3f, true), (Sound().volume, Sound().mute));
        Play.NoErrors();
        Assert.True(heard, "the first click sound was not heard");
    }
}
