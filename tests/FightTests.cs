// Moving, fighting, skills, the enemies' AI, their hits and their drops.
using System.Linq;
using UnityEngine;
using Xunit;

public class FightTests
{
    /// <summary>
    /// The tests wait for this icon before timing a defend or a dodge, and the player's health
    /// drops only some time after it appears.
    /// </summary>
    static bool Warning => Play.Shown("Enemy/WarningIcon");

    /// <summary>
    /// Walking sets both position and facing, and a jump leaves the ground and comes back down.
    /// </summary>
    [Fact]
    public void MoveFaceJumpFallAndLand()
    {
        if (Play.Fresh(this)) return;
        PlayerObject player = Play.NewGame();
        Play.Walk(KeyCode.D, 0.5f);
        Assert.InRange(player.transform.position.x, 2.5f, 3.7f);
        Assert.False(player.roleSprite.flipX);
        // A quarter second of walking left must pull x back from about 3 into 1..2.2 and set
        // flipX; walking right left it false.
        Play.Walk(KeyCode.LeftArrow, 0.25f);
        Assert.InRange(player.transform.position.x, 1, 2.2f);
        Assert.True(player.roleSprite.flipX);

        // A 0.2 s jump must lift the player above 1.5 and clear isGround. Another 0.8 s must be
        // enough to land again.
        Play.Press(KeyCode.Space, 0.2f);
        Assert.True(player.transform.position.y > 1.5f);
        Assert.False(player.physicCheck.isGround);
        Assert.True(Play.Shown("Effect/JumpEff"));
        Play.Run(0.8f);
        // Precision 1 rounds both sides to one decimal, so any landing y between about -0.05 and
        // 0.05 counts as 0.
        Assert.Equal(0, player.transform.position.y, 1);
        Assert.True(player.physicCheck.isGround);
        Play.NoErrors();
    }

    /// <summary>
    /// The sword combo and the jump attack deal 10 per hit, damage numbers and the enemy health bar
    /// update, and three hits kill a 30 HP enemy.
    /// </summary>
    [Fact]
    public void SwordComboAndJumpAttackHurtAndKillEnemies()
    {
        if (Play.Fresh(this)) return;
        Play.NewGame();
        EnemyObject enemy = Play.Face(1), other = Play.Enemy(2);
        // The second enemy starts 2 units behind the first so the opening slash reaches only the
        // first.
        other.transform.position = enemy.transform.position - Vector3.right * 2;
        Play.Press(KeyCode.J, 0);
        Assert.True(Play.Until(() => enemy.property.nowHP < 30, 0.5f));
        // The second enemy is moved onto the first after the hit. Both must end at 20, so the
        // first is not hit twice, and the damage number must read 10.
        other.transform.position = enemy.transform.position;
        Play.Run(0.25f);
        Assert.Equal((20, 20), (enemy.property.nowHP, other.property.nowHP));
        Assert.Equal("10", Play.Text("UI/Component/txtDamageNumber"));
        Assert.True(Play.Shown("UI/Component/imgEnemyHP"));
        // The bar's fill is nowHP over max HP: 20 / 30 ≈ 0.667, compared to three decimals.
        Assert.Equal(20f / 30, enemy.enemyHP.transform.Find("imgHPTop").GetComponent<UnityEngine.UI.Image>().fillAmount, 3);
        // Two more J presses continue the combo: 20 HP minus two hits of 10 reaches 0, and each of
        // the three presses must log its own skill, 5, 6 and 7.
        Play.Press(KeyCode.J, 0.3f);
        Play.Press(KeyCode.J, 0.6f);
        Assert.True(enemy.isDead);
        Assert.Equal(0, enemy.property.nowHP);
        foreach (int skill in new[] { 5, 6, 7 }) Assert.Contains("释放技能 " + skill, Play.Logged);

        Play.Run(0.5f);
        enemy = Play.Face(3);
        // Waits for the third enemy to stop with the player's x less than 1.5 ahead of its x, so
        // the jump attack can reach it.
        Assert.True(Play.Until(() => enemy.rb.velocity.x == 0 && PlayerObject.player.transform.position.x - enemy.transform.position.x < 1.5f, 1));
        // Space and then J within 0.05 s is the jump attack, logged as skill 8. It must take one
        // hit of 10 off the third enemy, leaving 20.
        Play.Press(KeyCode.Space, 0.05f);
        Play.Press(KeyCode.J, 0.3f);
        Assert.Contains("释放技能 8", Play.Logged);
        Assert.Equal(20, enemy.property.nowHP);
        Play.Run(1.5f);
        Assert.True(enemy.enemyHP.activeSelf);
        Play.NoErrors();
        // Superset passes when heard holds all three sword sounds; other sounds may be there too.
        Assert.Superset(new[] { "Sword Attack 1", "Sword Attack 2", "Sword Attack 3" }.ToHashSet(), Play.heard);
    }

    /// <summary>
    /// An enemy hit can be answered by a timed K press or a timed Shift press, and either leaves
    /// the player unhurt.
    /// </summary>
    [Fact]
    public void PerfectDefendAndPerfectDodgeAnswerAnEnemyHit()
    {
        if (Play.Fresh(this)) return;
        Play.NewGame();
        EnemyObject enemy = Play.Face(1);
        Assert.True(Play.Until(() => Warning));
        // K pressed 0.2 s after the warning must log skill 9 and skill 11 marked 瞬防 and leave HP
        // at 100.
        Play.Run(0.2f);
        Play.Press(KeyCode.K, 0.5f);
        Assert.Contains("释放技能 9", Play.Logged);
        Assert.Contains("释放技能 11 瞬防", Play.Logged);
        Assert.Equal(100, Play.Stats.nowHP);

        Play.Run(0.5f);
        Assert.True(Play.Until(() => Warning));
        // Shift 0.25 s after the next warning must log skill 10 and skill 12 marked 瞬闪, keep HP at
        // 100 and lower the enemy's timeFactor below 1.
        Play.Run(0.25f);
        Play.Press(KeyCode.LeftShift, 0.3f);
        Assert.Contains("释放技能 10", Play.Logged);
        Assert.Contains("释放技能 12 瞬闪", Play.Logged);
        Assert.Equal(100, Play.Stats.nowHP);
        Assert.True(enemy.timeFactor < 1);
        Play.NoErrors();
    }

    /// <summary>
    /// The skill keys spend mana, show the skill icon while a skill runs, and refuse a skill the
    /// player cannot pay for.
    /// </summary>
    [Fact]
    public void SkillKeysSpendManaShowTheIconAndSkillOneDashes()
    {
        if (Play.Fresh(this)) return;
        PlayerObject player = Play.NewGame();
        FightPanel hud = Play.Panel<FightPanel>();
        // Skill 1 takes mana from 100 to 80 and shows imgIsSkill. Without any walk key the player
        // is carried to x 2.5..3.5, and the icon is hidden again within 0.6 s.
        Play.Press(KeyCode.Alpha1, 0.3f);
        Assert.Contains("释放技能 1", Play.Logged);
        Assert.Equal(80, Play.Stats.nowMana);
        Assert.True(hud.imgIsSkill.gameObject.activeSelf);
        Play.Run(0.6f);
        Assert.InRange(player.transform.position.x, 2.5f, 3.5f);
        Assert.False(hud.imgIsSkill.gameObject.activeSelf);
        // Skills 2 and 3 together cost 55, bringing 80 to 25.
        Play.Press(KeyCode.Alpha2, 1);
        Play.Press(KeyCode.Alpha3, 1.1f);
        Assert.Equal(25, Play.Stats.nowMana);
        // The mana bar fill is half the mana ratio: 0.5 × 25 / 100 = 0.125.
        Assert.Equal(0.5f * 25 / 100, hud.imgMPTop.fillAmount, 3);
        // Skill 4 at 25 mana must log the shortage message and change neither the mana nor the
        // icon.
        Play.Press(KeyCode.Alpha4, 0.5f);
        Assert.Contains("蓝量不足", Play.Logged);
        Assert.Equal(25, Play.Stats.nowMana);
        Assert.False(hud.imgIsSkill.gameObject.activeSelf);
        Play.NoErrors();
    }

    /// <summary>
    /// Enemy 1 patrols, chases and hits the player, gives up and goes home, and keeps its own skill
    /// object apart from enemy 2's.
    /// </summary>
    [Fact]
    public void EnemyPatrolsChasesAttacksAndGoesHome()
    {
        if (Play.Fresh(this)) return;
        Play.NewGame();
        EnemyObject enemy = Play.Enemy(1);
        float min = float.MaxValue, max = float.MinValue;
        // Sampling x every 0.1 s for 4 s finds both patrol ends. The lowest x must lie in
        // -25.2..-23 and the highest in -23..-20.8, so the enemy paces on both sides of about -23.
        for (int i = 0; i < 40; i++)
        {
            Play.Run(0.1f);
            min = Mathf.Min(min, enemy.transform.position.x);
            max = Mathf.Max(max, enemy.transform.position.x);
        }
        Assert.InRange(min, -25.2f, -23);
        Assert.InRange(max, -23, -20.8f);

        // With the player 4 units to its right, the enemy must close to within 1.5 units before
        // the warning shows. Half a second later its hit costs 8, from 100 to 92.
        Play.Place(enemy.transform.position.x + 4);
        Assert.True(Play.Until(() => Warning, 3));
        Assert.InRange(PlayerObject.player.transform.position.x - enemy.transform.position.x, 0, 1.5f);
        Assert.Equal(100, Play.Stats.nowHP);
        Play.Run(0.5f);
        Assert.Equal(92, Play.Stats.nowHP);

        // Leading the player to -16.5 must draw the enemy past -18.5. With the player at 0, the
        // enemy must be back inside its patrol range within 3 s.
        Play.Place(-16.5f);
        Play.Run(1.5f);
        Assert.True(enemy.transform.position.x > -18.5f);
        Play.Place(0);
        Play.Run(3);
        Assert.InRange(enemy.transform.position.x, -25.2f, -20.8f);

        // Enemy 2 casts and then enemy 1 casts again. Their skill objects must be two distinct
        // objects, and enemy 2's must stay active.
        EnemySkillManager one = enemy.enemySkillManager, two = Play.Enemy(2).enemySkillManager;
        one.GenerateSkill(one.enemySkillDic[1]);
        Play.Run(1.1f);
        two.GenerateSkill(two.enemySkillDic[2]);
        one.GenerateSkill(one.enemySkillDic[1]);
        Assert.NotSame(one.skillObj, two.skillObj);
        Assert.True(two.skillObj.activeSelf);
        Play.NoErrors();
    }

    /// <summary>
    /// Enemy 2 hits for 8 and knocks the player up and aside, and a hit at low health kills the
    /// player and opens the final panel.
    /// </summary>
    [Fact]
    public void EnemyHitsKnockBackAndKillThePlayer()
    {
        if (Play.Fresh(this)) return;
        PlayerObject player = Play.NewGame();
        EnemyObject enemy = Play.Face(2);
        Assert.True(Play.Until(() => Play.Stats.nowHP < 100, 3));
        Assert.Equal(92, Play.Stats.nowHP);
        // The x at the moment of the hit is the reference. Knockback lifts the player above y 0.2
        // within 0.15 s and moves them more than 0.8 sideways 0.3 s later.
        float x = player.transform.position.x;
        Play.Run(0.15f);
        Assert.True(player.transform.position.y > 0.2f);
        Play.Run(0.3f);
        Assert.True(Mathf.Abs(player.transform.position.x - x) > 0.8f);

        Play.Run(1);
        // At 5 HP the next 8-point hit leaves 5 - 8 = -3, so HP must be 0 or below, the player
        // dead and the final panel titled for death.
        Play.Stats.nowHP = 5;
        Play.Face(2);
        Assert.True(Play.Until(() => player.isDead, 4));
        Assert.True(Play.Stats.nowHP <= 0);
        Assert.NotNull(Play.Panel<FinalPanel>());
        Assert.Equal("你已阵亡", Play.Panel<FinalPanel>().txtTitle.text);
        // Escape must not open the pause menu over the final panel, and the final panel's load
        // button must still open LoadPanel.
        Play.Press(KeyCode.Escape);
        Assert.Null(Play.Panel<PauseMenuPanel>());
        Play.Click("btnLoad");
        Assert.NotNull(Play.Panel<LoadPanel>());
        Play.NoErrors();
    }

    /// <summary>
    /// A killed enemy drops chest 104 beside it, and after leaving the map and coming back the
    /// enemy is not rebuilt.
    /// </summary>
    [Fact]
    public void DeadEnemyDropsAKeyAndStaysDeadWhenItsMapIsRebuilt()
    {
        if (Play.Fresh(this)) return;
        Play.NewGame();
        EnemyObject enemy = Play.Face(1);
        // With HP set to 10, a single cast of skill 2 must kill enemy 1. Chest 104 must then be
        // within 1.5 units of the enemy's x.
        enemy.property.nowHP = 10;
        Play.Press(KeyCode.Alpha2, 0.5f);
        Assert.True(enemy.isDead);
        InteractableChest key = Play.All<InteractableChest>().Single(c => c.id == 104);
        Assert.InRange(key.transform.position.x - enemy.transform.position.x, -1.5f, 1.5f);

        // F at x -3 takes the player to Map1002. Walking left 0.65 s and pressing F there returns
        // to a rebuilt Map1001, which must hold only enemies 2 and 3.
        Play.Place(-3);
        Play.Press(KeyCode.F, 2.5f);
        Assert.Equal("Map1002(Clone)", MapManager.Instance.currentMap.name);
        Play.Walk(KeyCode.A, 0.65f);
        Play.Press(KeyCode.F, 2.5f);
        Assert.Equal("Map1001(Clone)", MapManager.Instance.currentMap.name);
        Assert.Equal(new[] { 2, 3 }, Play.All<EnemyObject>().Select(e => e.id).OrderBy(i => i));
        Play.NoErrors();
    }
}
