using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class KnightPanelTests : GameTest
{
    private N5GameMaster gm => N5GameMaster.Static;

    // A saved game with this gold, gems, princess level and wave, booted to the title. From wave
    // 3 on, the blocks (21 HP and more) outlive a turn of knights and a spell.
    private void BootWith(long gold, int gems, int level = 1, int wave = 1)
    {
        Boot("S1_Load", 12f);
        N5Inven.Static.haveGold = gold;
        N5Inven.Static.haveGem = gems;
        N5Inven.Static.princessLevel = level;
        N5Inven.Static.waveRecent = wave;
    }

    private Dictionary<N5UnitBlock, int> Blocks()
    {
        Dictionary<N5UnitBlock, int> hp = new Dictionary<N5UnitBlock, int>();
        foreach (N5UnitBlock b in gm.enemyForce.GetEnemyForceArray())
            if (b && b.GetState() != N5UnitBlock.BlockState.DEAD && !hp.ContainsKey(b))
                hp[b] = b.GetHealth();
        return hp;
    }

    // In play, once the princess stands idle, taps the knight panel's button (a save that has seen
    // its guide, which opens it at level 1).
    private void OpenPanel()
    {
        N5Application.Static.saveData.guideUseKnightManageDisplay = 1;
        if (gm.GetState() != N5GameMaster.GameState.ON_GAME)
            Run("click N5GameMaster.ON_CLICK_CONTINUE");
        PressWhenReady("buttonKnightManage");
        Run("wait 3");
    }

    private static T Live<T>() where T : UnityEngine.Object
    {
        return (T)UnityEngine.Object.FindObjectOfType(typeof(T));
    }

    [Fact]
    public void KnightPanelBuysGachasUpgradesSellsMovesAndSaves()
    {
        BootWith(2000, 100);
        OpenPanel();
        Assert.True(gm.knightObject.activeSelf);

        // 10002 and 10005 cost 200 and 800 gold, 10003 10 gems below level 99; a 4th knight over
        // the level's 3 sends the weakest (10001) to the reserve.
        Run("click N5GameMaster.ON_CLICK_KNIGHT_BUY 10002", "click N5GameMaster.ON_CLICK_KNIGHT_BUY 10003",
            "click N5GameMaster.ON_CLICK_KNIGHT_BUY 10005", "click N5GameMaster.ON_CLICK_KNIGHT_CONFIRM");
        Assert.False(gm.knightObject.activeSelf);
        Assert.Equal(1000, N5Inven.Static.haveGold);
        Assert.Equal(90, N5Inven.Static.haveGem);
        Assert.Equal("10002@#10003@#10005@#", Saved("_HAVE_UNIT"));
        Assert.Equal("10001@#", Saved("_HAVE_UNIT_RESERVE"));
        Assert.Equal("1000", Saved("_GOLD_RECENT"));
        Assert.Equal("90", Saved("_HAVE_GEM"));

        // Selling 10002 gives back 10 % of 200 and the strongest of the reserve comes in.
        OpenPanel();
        Run("click N5GameMaster.ON_CLICK_KNIGHT_DELETE 10002",
            "click N5GameMaster.ON_CLICK_KNIGHT_CONFIRM");
        Assert.Equal(1020, N5Inven.Static.haveGold);
        Assert.Equal("10001@#10003@#10005@#", Saved("_HAVE_UNIT"));
        Assert.Equal("", Saved("_HAVE_UNIT_RESERVE"));

        // The gacha takes 30 gems for one more knight.
        OpenPanel();
        Run("click N5GameMaster.ON_CLICK_KNIGHT_GC", "wait 3",
            "click N5GameMaster.ON_CLICK_KNIGHT_GC_CONFIRM", "wait 3", "click N5GameMaster.ON_CLICK_KNIGHT_CONFIRM");
        Assert.Equal(60, N5Inven.Static.haveGem);
        Assert.Equal(4, N5Inven.Static.GetHaveKnight());

        // The upgrade dialog raises 10003 to level 1 for what it shows, cost_01 of Data/upgrade (5 gems);
        // p_01 (100 %) doubles its power.
        OpenPanel();
        Run("click N5GameMaster.ON_CLICK_KNIGHT_UPGRADE 10003");
        Assert.Equal("5", gm.dialogUpgrade.textCostGem.text);
        Assert.Equal("POW.3", gm.dialogUpgrade.textBefore0.text);
        Assert.Equal("POW.6", gm.dialogUpgrade.textAfter0.text);
        Run("press buttonUpgrade", "wait 5");
        Assert.Equal(1, N5Inven.Static.GetKnightLevel(10003));
        Assert.Equal(55, N5Inven.Static.haveGem);
        Assert.Equal("55", Saved("_HAVE_GEM"));
        Assert.Equal("10003@#", Saved("_HAVE_UNIT_LEVEL_ID"));
        Assert.Equal("1@#", Saved("_HAVE_UNIT_LEVEL_CURRENT"));

        // 10003 has no skill, so the dialog hides its skill lines; they show again for 20041's skill.
        Assert.False(gm.dialogUpgrade.textBefore1.enabled);
        Run("click N5GameMaster.ON_CLICK_KNIGHT_BUY 20041", "wait 5", "click N5GameMaster.ON_CLICK_KNIGHT_GET_SPECIAL_CONFIRM", "wait 3",
            "click N5GameMaster.ON_CLICK_KNIGHT_UPGRADE 20041");
        Assert.True(gm.dialogUpgrade.textBefore1.enabled);

        // Level 5 has a fourth active slot: the panel brings the reserve knight in.
        Assert.NotEqual("", Saved("_HAVE_UNIT_RESERVE"));
        Run("click N5GameMaster.ON_CLICK_KNIGHT_CONFIRM");
        N5Inven.Static.princessLevel = 5;
        OpenPanel();
        Run("click N5GameMaster.ON_CLICK_KNIGHT_CONFIRM");
        Assert.Equal("", Saved("_HAVE_UNIT_RESERVE"));
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void CannonIsBoughtPlacedItsBallsBoughtUpgradedEquippedAndItFiresAtTheWeakestOfTheFrontRow()
    {
        BootWith(3000, 0, 20, 3);
        OpenPanel();
        Run("press toggleKnightDisplayCannon", "wait 2", "click N5GameMaster.ON_CLICK_CANNON_SELECT 2", "click N5GameMaster.ON_CLICK_CANNON_BUY_CONFIRM", "wait 2");
        Assert.Equal(2900, N5Inven.Static.haveGold);

        // Item 0 holds the cannon's first ball, the others offer one for 1000 gold; a level costs 100.
        Run("press buttonBuy", "wait 1", "press buttonUpgrade", "wait 1");
        Assert.Equal(1800, N5Inven.Static.haveGold);
        Assert.Equal("3", gm.arrayButtonCannonSlot[2].GetComponentInChildren<UnityEngine.UI.Text>().text);
        Run("click N5GameMaster.ON_CLICK_KNIGHT_CONFIRM");
        Assert.Equal("2@#", Saved("_HAVE_CANNON"));
        Assert.Equal("1@@0@@@#", Saved("_HAVE_CANNON_BALL"));
        N5UnitCannon placed = Live<N5UnitCannon>();
        Assert.Equal(gm.arrayTransformCannon[2].position, placed.transform.position);

        // In play the cannon searches when the knights are fired and throws its first ball (level 1,
        // 2 damage) at the weakest block of the front row as it found them.
        Run("click N5GameMaster.ON_CLICK_CONTINUE", "wait 12");
        N5UnitCannonBall shot = null;
        Dictionary<N5UnitBlock, int> seen = null;
        for (int turn = 0; turn < 5 && !shot; turn++)
        {
            seen = Blocks();
            Run("drag 360 500 300 700");
            for (int i = 0; i < 600 && !shot; i++)
            {
                N5UnitCannonBase.CannonState state = placed.GetState();
                Host.Frame();
                if (state != N5UnitCannonBase.CannonState.LOOKAT && placed.GetState() == N5UnitCannonBase.CannonState.LOOKAT)
                    seen = Blocks();
                shot = Live<N5UnitCannonBall>();
            }
        }
        N5UnitBlock target = shot.targetBlock;
        int front = seen.Keys.Max(b => b.tileZ);
        Assert.Equal(front, target.tileZ);
        Assert.Equal(seen.Where(p => p.Key.tileZ == front).Min(p => p.Value), seen[target]);
        Vector3 aim = target.transform.position - placed.transform.position;
        Assert.True(Vector3.Dot(placed.transform.forward, new Vector3(aim.x, 0f, aim.z).normalized) > 0.99f);
        int hp = target.GetHealth();
        for (int i = 0; i < 600 && shot.GetState() == N5UnitCannonBall.BallState.FLY; i++)
        {
            hp = target.GetHealth();
            Host.Frame();
        }
        Assert.Equal(Math.Max(0, hp - 2), target.GetHealth());
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void ThunderAndSpearTrapCostGemsAndDamageHealRestoresHpAndEnemiesWaitDuringASpell()
    {
        BootWith(10000, 100, 5, 3);
        N5SpellManager spells = gm.GetComponent<N5SpellManager>();
        Run("click N5GameMaster.ON_CLICK_CONTINUE", "wait 12");

        // Thunder: 5 gems, skill_1_Power (8 at level 5) on every enemy once the princess casts it.
        Dictionary<N5UnitBlock, int> before = Blocks();
        Run("click N5GameMaster.ON_CLICK_Skill1", "wait 1");
        Assert.Equal(95, N5Inven.Static.haveGem);
        Assert.True(spells.OnSpell());
        float timer = gm.imageMobMoveTimer.fillAmount;
        Run("wait 4");
        Assert.Equal(timer, gm.imageMobMoveTimer.fillAmount);
        Assert.True(spells.OnSpell());
        foreach (KeyValuePair<N5UnitBlock, int> p in before)
            Assert.Equal(p.Value - 8, p.Key.GetHealth());
        Run("wait 2");
        Assert.False(spells.OnSpell());

        // Spear trap: 5 gems, skill_2_Power (7) on the enemies of the player's column.
        // The button opens once a block stands in the player's column.
        for (int turn = 0; turn < 8 && !gm.buttonSkill2.interactable; turn++)
            Run("drag 360 500 300 700", "wait 8");
        int column = (int)Mathf.Floor((gm.playerScript.transform.position.x - gm.enemyForce.leftTop.position.x) / 4f);
        before = Blocks();
        Run("click N5GameMaster.ON_CLICK_Skill2", "wait 5");
        Assert.Equal(90, N5Inven.Static.haveGem);
        Assert.Contains(before.Keys, b => b.tileX == column);
        foreach (KeyValuePair<N5UnitBlock, int> p in before)
            Assert.Equal(p.Key.tileX == column ? p.Value - 7 : p.Value, p.Key.GetHealth());

        // Heal: a unit reaching the castle takes 3 HP; heal buys them back at 1000 gold each.
        Run("wait 3");
        long gold = N5Inven.Static.haveGold;
        LsEventListener.Broadcast("EVENT_SET_DAMAGE", 3);
        Run("wait 2");
        Assert.Equal("12", gm.textPricessHP.text);
        Run("click N5GameMaster.ON_CLICK_Skill3", "wait 5");
        Assert.Equal("15", gm.textPricessHP.text);
        Assert.Equal(gold - 3000, N5Inven.Static.haveGold);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void PetTargetsTheFrontRowWhileThePlayerAttacksAndItsBoltDamages()
    {
        BootWith(0, 0, 1, 3);
        Run("click N5GameMaster.ON_CLICK_CONTINUE", "wait 12");
        N5UnitPetEletric pet = Live<N5UnitPetEletric>();
        Assert.Equal(N5UnitPetBase.STATE.IDLE, pet.GetState());
        int front = Blocks().Keys.Max(b => b.tileZ);

        Run("drag 360 500 300 700");
        int hp = 0;
        bool bolted = false;
        for (int i = 0; i < 300 && !(bolted && !pet.eletricBolt.gameObject.activeSelf); i++)
        {
            bolted |= pet.eletricBolt.gameObject.activeSelf;
            if (pet.targetBlock)
                hp = pet.targetBlock.GetHealth();
            Host.Frame();
        }
        Assert.True(bolted);
        Assert.Equal(front, pet.targetBlock.tileZ);
        Run("wait 0.05");
        Assert.Equal(hp - pet.attackDamage, pet.targetBlock.GetHealth());
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void GachaFollowsTheGcValueWeights()
    {
        Boot("S1_Load", 12f);
        Dictionary<int, int> count = new Dictionary<int, int>();
        const int throws = 20000;
        for (int i = 0; i < throws; i++)
        {
            int id = N5Data.Static.ThrowKnightGC();
            count[id] = count.TryGetValue(id, out int n) ? n + 1 : 1;
        }
        // gc_value 40, 20, 15, 10, 5 %; the 10 % left over falls to the default knight 10001.
        Dictionary<int, double> expected = new Dictionary<int, double>
        {
            { 10001, 0.50 }, { 10002, 0.20 }, { 10003, 0.15 }, { 10004, 0.10 }, { 10005, 0.05 }
        };
        Assert.Equal(expected.Keys.OrderBy(k => k), count.Keys.OrderBy(k => k));
        foreach (KeyValuePair<int, double> p in expected)
            Assert.InRange((double)count[p.Key] / throws, p.Value - 0.02, p.Value + 0.02);
    }

    [Fact]
    public void ShortOfCurrencyOpensTheStoreAndLocksWhatTheLevelDoesNotAllow()
    {
        BootWith(150, 20);
        OpenPanel();

        // 10002 costs 200 gold: the panel closes, the gold store opens and comes back to it.
        Run("click N5GameMaster.ON_CLICK_KNIGHT_BUY 10002");
        Assert.True(gm.storeGoldRoot.activeSelf);
        Assert.Equal(150, N5Inven.Static.haveGold);
        Run("click N5GameMaster.ON_CLICK_STORE_GOLD_CLOSE", "wait 3");
        Assert.True(gm.knightObject.activeSelf);

        // The gacha needs 30 gems.
        Run("click N5GameMaster.ON_CLICK_KNIGHT_GC", "wait 3");
        Assert.True(gm.storeGemRoot.activeSelf);
        Assert.Equal(20, N5Inven.Static.haveGem);
        Run("click N5GameMaster.ON_CLICK_STORE_GEM_CLOSE", "wait 3");

        // Level 4 of 10001 costs cost_05 (25 gems): the gem store opens; at the top level the dialog shuts.
        N5Inven.Static.SetKnightLevel(10001, 4);
        Run("click N5GameMaster.ON_CLICK_KNIGHT_UPGRADE 10001");
        Run("press buttonUpgrade");
        Assert.Equal(4, N5Inven.Static.GetKnightLevel(10001));
        Assert.True(gm.storeGemRoot.activeSelf);
        Run("click N5GameMaster.ON_CLICK_STORE_GEM_CLOSE", "wait 3");
        N5Inven.Static.SetKnightLevel(10001, 5);
        Run("click N5GameMaster.ON_CLICK_KNIGHT_UPGRADE 10001", "wait 1");
        Assert.False(gm.dialogUpgrade.gameObject.activeSelf);

        // Cannons wait for princess level 20.
        Run("press toggleKnightDisplayCannon", "wait 2");
        Assert.True(gm.textCannonNonActiveMessage.gameObject.activeSelf);
        Assert.All(gm.arrayButtonCannonSlot, button => Assert.False(button.interactable));
        Assert.Empty(N5Inven.Static.GetCannonList());
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void TheKnightsTabComesBackAfterTheCannonsTabAndBuysANormalKnight()
    {
        BootWith(1000, 0, 20, 3);
        OpenPanel();
        Run("press toggleKnightDisplayCannon", "wait 2");
        Assert.True(gm.rootCannonballView.activeSelf);
        Run("press toggleKnightDisplayNormal", "wait 3");
        Assert.False(gm.toggleKnightDisplayCannon.isOn);
        Assert.False(gm.rootCannonballView.activeSelf);
        Run("press buttonBuy", "wait 1", "click N5GameMaster.ON_CLICK_KNIGHT_CONFIRM");
        Assert.Equal(800, N5Inven.Static.haveGold);
        Assert.Contains(N5Inven.Static.GetUnitList(), u => u.tableID == 10002);
    }

    [Fact]
    public void TheUpgradeTipFollowsALevelZeroSpecialKnightUntilAFingerTapsATab()
    {
        BootWith(0, 0);
        N5Inven.Static.AddUnitInGame(20041);
        N5Application.Static.SaveGameRecent();
        gm.tipKnightUpgrade.SetActive(true);
        OpenPanel();
        Run("wait 2");
        Assert.True(gm.tipKnightUpgrade1.activeSelf);
        Run("press toggleKnightDisplayNormal", "wait 1");
        Assert.False(gm.tipKnightUpgrade1.activeSelf);
        Assert.Empty(Host.Exceptions);
    }
}
