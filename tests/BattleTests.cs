/*
 * Plays the battle scene and checks its combat rules. Each test starts a battle with Battle,
 * changes knight or monster fields, sends OnTriggerEnter2D by hand with a weapon collider, and
 * waits game time through Run or Player.Wait before asserting. Knight, Warrior, Weapon and Sword
 * look objects up through Game.Find in the scene started last. Battle must therefore run first,
 * and again after a scene is left.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class BattleTests
{
    /// <summary>
    /// Puts stage 1, the user level and both worn item ids into a new save, then runs the match3
    /// scene for one second.
    /// </summary>
    static Game Battle(int level, int worn1 = 0, int worn2 = 0) =>
        new Game(Game.NewSave(d => { d.stage = 1; d.userLvl = level; d.wearedItems = new[] { worn1, worn2 }; }), scene: "match3").Run("wait 1");

    /// <summary>
    /// Calls Game.Find on each use, so it follows the battle started last.
    /// </summary>
    static knightController Knight => Game.Find<knightController>("knight");

    /// <summary>A warrior of stage 1 made beside the knight, started.</summary>
    static meleeMobController Warrior(float atkMultiplier = 0.3f)
    {
        var prefab = Game.Find<LevelGenerate>("level").mobs[0].gameObjArray[0];
        var m = Object.Instantiate(prefab, Knight.transform.position + new Vector3(-6, 0, 0), Quaternion.identity).GetComponent<meleeMobController>();
        m.hpMultiplier = 9;
        m.expMultiplier = 1;
        Player.Wait(0.02f);
        m.atkMultiplier = atkMultiplier;
        return m;
    }

    /// <summary>
    /// Reads the private int field hp; if that field is renamed, GetField gives null and this
    /// throws.
    /// </summary>
    static int Hp(meleeMobController m) => (int)typeof(meleeMobController).GetField("hp", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(m);
    /// <summary>
    /// Child 1 of the monster and child 7 of the knight are taken as weapon and sword, so
    /// reordering either prefab's children breaks these tests.
    /// </summary>
    static Collider2D Weapon(meleeMobController m) => m.transform.GetChild(1).GetComponent<Collider2D>();
    static Collider2D Sword => Knight.transform.GetChild(7).GetComponent<Collider2D>();

    [Fact]
    public void KnightRunsGroundFollowsAndMonstersComeFightAndDie()
    {
        var g = Battle(5).Run("wait 30");
        var k = Knight;
        Assert.True(k.transform.position.x < -24);
        Assert.Contains(GameObject.Find("level").transform.Cast<Transform>(), s => s.position.x == -48);
        Assert.True(k.hp < k.maxHp);
        Assert.True(k.exp > 0);
    }

    [Fact]
    public void ShieldTakesAHitBeforeHpAndReflectHurtsTheMonster()
    {
        Battle(10);
        var m = Warrior(0.8f);
        var k = Knight;
        // The asserts encode a hit of 8. Def 5 absorbs 5 and the rest reaches hp, leaving 97. Def
        // 20 then absorbs all 8, leaving 12, and reflect 25 returns 2 to the monster.
        k.def = 5;
        k.SendMessage("OnTriggerEnter2D", Weapon(m));
        Assert.Equal((0, 97), (k.def, k.hp));
        k.def = 20;
        k.reflectPercent = 25;
        var hp = Hp(m);
        k.SendMessage("OnTriggerEnter2D", Weapon(m));
        Assert.Equal((12, 97, hp - 2), (k.def, k.hp, Hp(m)));
    }

    [Fact]
    public void AttacksDrainHpAndSpAndFullSpMakesAFiveTimesSpecial()
    {
        Battle(10);
        var k = Knight;
        k.hp = 50; k.hpDrainPercent = 5; k.spDrainPercent = 5;
        k.atack();
        Assert.Equal((55, 10), (k.hp, k.sp));

        Player.Wait(4);
        var m = Warrior();
        k.sp = k.maxSp;
        k.atack();
        Assert.True(k.spec);
        Assert.Equal(0.5f, Time.timeScale);
        var hp = Hp(m);
        m.SendMessage("OnTriggerEnter2D", Sword);
        Assert.Equal(hp - k.atk * 5 * 2, Hp(m));
    }

    [Fact]
    public void LevelUpRefillsHpAndDefAndATenthLevelBringsABoss()
    {
        Battle(9);
        var k = Knight;
        k.hp = 10; k.def = 0;
        var atk = k.atk;
        k.exp = k.maxExp;
        // The wait lets the game level up by itself. The asserts then expect hp and def refilled
        // to 100 and 50, not merely raised.
        Player.Wait(0.1f);
        Assert.Equal((10, 0, 100, 100, 50, atk + 1), (k.lvl, k.exp, k.hp, k.maxHp, k.def, k.atk));
        Assert.True(Game.Find<LevelGenerate>("level").BOSStime);
        Assert.Contains(Engine.Live(), o => o.GetComponent<meleeMobController>()?.boss == true || o.GetComponent<rangeMobController>()?.boss == true);
    }

    [Fact]
    public void DeadMonstersGiveExpAndBossesACrystal()
    {
        Battle(10);
        var level = Game.Find<LevelGenerate>("level");
        var crystals = level.userCrystals;
        var m = Warrior();
        var exp = Knight.exp;
        m.dmgIt(1000);
        Player.Wait(1);
        // m == null uses the engine's null check, which is true once the monster is destroyed.
        Assert.True(m == null);
        Assert.Equal(exp + 10, Knight.exp);

        var boss = Warrior();
        boss.boss = true;
        boss.dmgIt(100000);
        Player.Wait(1);
        // Both gains count from the same exp: 10 from the warrior with expMultiplier 1, then 100
        // more and a crystal from the boss.
        Assert.Equal((exp + 10 + 100, crystals + 1), (Knight.exp, level.userCrystals));
    }

    [Fact]
    public void DeathSlowsTimeThenGivingUpLosesTheExpAndRevivingNeedsTheAd()
    {
        var g = Battle(3);
        Knight.exp = 20;
        Knight.hp = 0;
        g.Run("wait 0.1");
        Assert.Equal(0.5f, Time.timeScale);
        Assert.True(Knight.d);
        g.Run("wait 3");
        Assert.Equal(1, Time.timeScale);
        g.Run("tap giveUp", "wait 1");
        Assert.EndsWith("scene start", g.Output.ToString().Trim());
        Assert.Equal(0, g.Save.userExp);

        g = Battle(3);
        var y = Knight.transform.position.y;
        Knight.hp = 0;
        g.Run("wait 3.5");
        Advertisement.result = ShowResult.Failed;
        // Advertisement.result is static, so finally restores Finished even if the tap throws,
        // keeping the failed ad out of later runs.
        try { g.Run("tap revive"); }
        finally { Advertisement.result = ShowResult.Finished; }
        Assert.True(GameObject.Find("woops") != null);
        g.Run("tap woopsText", "tap revive", "wait 0.1");
        Assert.True(GameObject.Find("woops") == null);
        Assert.False(Knight.d);
        Assert.Equal(Knight.maxHp, Knight.hp);
        Assert.True(GameObject.Find("deathDialog(Clone)") == null);
        g.Run("wait 30");
        // After 30 seconds the revived knight's height must be within 0.05 of its height before
        // death.
        Assert.Equal(y, Knight.transform.position.y, 0.05f);
        Assert.True(Knight.exp > 0);
    }

    /// <summary>
    /// The x group joins five multipliers without separators, so x21111 means hpUpMultiplier 2 and
    /// the other four 1.
    /// </summary>
    static string Effects(knightController k) =>
        $"atk{k.atk} hp{k.plusHP} def{k.plusDef} reflect{k.reflectPercent} x{k.hpUpMultiplier}{k.defUpMultiplier}{k.spUpMultiplier}{k.expUpMultiplier}{k.expDownMultiplier}" +
        $" drain{k.hpDrainPercent},{k.spDrainPercent} {k.notFreezeInShield} {k.lowHpShield} drop{k.crystalDropChance}";

    [Fact]
    public void EachWornItemActsInBattleAsItsItemFuncSays()
    {
        string[] expected =
        {
            "atk32 hp0 def0 reflect0 x11111 drain0,0 False False drop0.5", "atk30 hp200 def100 reflect0 x11111 drain0,0 False False drop0.5",
            "atk30 hp0 def100 reflect25 x11111 drain0,0 False False drop0.5", "atk30 hp0 def0 reflect0 x21111 drain0,0 False False drop0.5",
            "atk40 hp0 def0 reflect0 x11111 drain0,0 False False drop0.5", "atk30 hp0 def0 reflect0 x12111 drain0,0 False False drop0.5",
            "atk30 hp0 def50 reflect0 x11111 drain0,0 True False drop0.5", "atk30 hp0 def0 reflect0 x11111 drain0,0 False True drop0.5",
            "atk50 hp0 def0 reflect0 x11111 drain0,5 False False drop0.5", "atk30 hp0 def0 reflect0 x11111 drain0,0 False False drop0.5",
            "atk30 hp500 def0 reflect0 x11111 drain0,0 True False drop0.5", "atk80 hp0 def0 reflect0 x11111 drain0,0 False False drop0.5",
            "atk30 hp0 def0 reflect0 x11112 drain0,0 False False drop1", "atk20 hp0 def0 reflect0 x11111 drain5,0 False False drop0.5",
            "atk30 hp100 def0 reflect0 x11111 drain0,0 False False drop0.5", "atk30 hp0 def0 reflect0 x11121 drain0,0 False False drop0.5",
            "atk30 hp0 def0 reflect0 x11111 drain0,0 False False drop0.5", "atk30 hp0 def0 reflect0 x11211 drain0,0 False False drop0.5",
            "atk30 hp0 def0 reflect0 x11111 drain0,0 False False drop0.5",
        };
        // Item i is worn in the second slot at level 30 and compared to expected[i - 1].
        for (int i = 1; i <= 19; i++)
        {
            Battle(30, 0, i).Run("wait 0.1");
            Assert.Equal(expected[i - 1], Effects(Knight));
            // Items 10 and 17 change none of these stats, so their effect is checked over 3.1
            // seconds on sp or hp instead.
            if (i == 10 || i == 17)
            {
                Knight.hp = 200;
                Player.Wait(3.1f);
                Assert.True(i == 10 ? Knight.sp >= 4 : Knight.hp > 200, Scenes.ItemList[i - 1].name);
            }
        }
        // Items 1 and 2 are worn together at levels 29 and 30. At 30 the expected maxHp 500 and
        // maxDef 250 include item 2's hp200 and def100, while at 29 the asserts expect only 290
        // and 145. Atk shows item 1's +2 at both levels.
        Battle(29, 1, 2).Run("wait 0.1");
        Assert.Equal((31, 290, 145), (Knight.atk, Knight.maxHp, Knight.maxDef));
        Battle(30, 1, 2).Run("wait 0.1");
        Assert.Equal((32, 500, 250), (Knight.atk, Knight.maxHp, Knight.maxDef));
    }

    [Fact]
    public void PauseSavesTheBattle()
    {
        var g = Battle(4);
        Knight.exp = 33;
        g.Run("wait 0.1", "pause");
        Assert.Equal((33, 4), (g.Save.userExp, g.Save.userLvl));
    }
}
