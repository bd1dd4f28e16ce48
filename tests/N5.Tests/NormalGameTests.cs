using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// A normal game from the title (jobs 2-7): the first stage's rows, aim and fire, hits, the enemy
/// turn and the waves, the princess's level and the game over. Wave 1 of Data/stage has a bomb in
/// every row and a knight jail in its first two rows.
/// </summary>
public class NormalGameTests : GameTest
{
    static N5GameMaster Master { get { return N5GameMaster.Static; } }
    static N5UnitPlayer Player { get { return N5GameMaster.Static.playerScript; } }
    static N5EnemyForce Enemy { get { return N5GameMaster.Static.enemyForce; } }

    /// <summary>Boots to the title, lets the test set up the save, then continues until the rows stand.</summary>
    void StartNormalGame(Action atTitle = null)
    {
        Boot("S1_Load", 12f);
        Assert.Equal(N5GameMaster.GameState.IDLE, Master.GetState());
        if (atTitle != null)
            atTitle();
        Run("click N5GameMaster.ON_CLICK_CONTINUE");
        Assert.True(RunUntil(() => Enemy.GetState() == N5EnemyForce.ForceState.ATTACK && Player.GetState() == N5UnitPlayer.PlayerState.IDLE, 30f));
    }

    /// <summary>A strong save: level 40 (HP 50, eight active knights) with six more knights of power 5 and 6.</summary>
    static void StrongPrincess()
    {
        N5Inven.Static.princessLevel = 40;
        N5Inven.Static.princessExp = 31000;
        foreach (int id in new[] { 20022, 20023, 20024, 20025, 20031, 20032 })
            N5Inven.Static.AddUnitInGame(id);
    }

    static bool RunUntil(Func<bool> done, float seconds, Action eachFrame = null)
    {
        for (int i = 0; i < seconds * 60f && !done(); i++)
        {
            Host.Frame();
            if (eachFrame != null)
                eachFrame();
        }
        return done();
    }

    static List<N5UnitBlock> Blocks()
    {
        List<N5UnitBlock> list = new List<N5UnitBlock>();
        foreach (N5UnitBlock block in Enemy.GetEnemyForceArray())
            if (block)
                list.Add(block);
        return list;
    }

    static int Hp(N5UnitBlock block)
    {
        return int.Parse(block.textHP.text);
    }

    /// <summary>A drag from the launcher's side of the ground toward the block, then the knights' return.</summary>
    void ShootAt(N5UnitBlock target, Action eachFrame = null)
    {
        Vector3 from = Camera.main.WorldToScreenPoint(Player.transform.position);
        Vector3 to = Camera.main.WorldToScreenPoint(target.transform.position);
        float x = Mathf.Clamp(from.x, 100f, 620f);
        Run(string.Format(System.Globalization.CultureInfo.InvariantCulture, "drag {0} 500 {1} {2}", x, x + (to.x - from.x) * 0.5f, 700));
        RunUntil(() => Player.GetState() == N5UnitPlayer.PlayerState.IDLE, 40f, eachFrame);
    }

    /// <summary>Shoots at the row nearest the castle until done (waiting out the gaps between rows).</summary>
    void ShootUntil(Func<bool> done)
    {
        for (int shot = 0; shot < 120 && !done(); shot++)
            if (Blocks().Count > 0)
                ShootAt(Blocks().Find(b => b.tileZ == Blocks().ConvertAll(x => x.tileZ).Max()));
            else
                RunUntil(() => Blocks().Count > 0 || done(), 5f);
    }

    [Fact]
    public void ContinueSpawnsTheFirstStagesRowsFromTheTable()
    {
        StartNormalGame();
        Assert.Equal(N5GameMaster.GameState.ON_GAME, Master.GetState());

        // Formation 2: stage 2 spawns in row 0 and stage 1 in row 1, nearer the castle, and the first
        // move takes them a row on; normal_hp 0 gives HP = stage.
        foreach (N5UnitBlock block in Blocks())
        {
            int stage = 3 - block.tileZ;
            Assert.InRange(block.tileZ, 1, 2);
            if (block.typeMob == N5UnitBlock.Type.NORMAL)
                Assert.Equal(stage, Hp(block));
            else if (block.typeMob == N5UnitBlock.Type.BOMB)
                Assert.Equal((int)(stage * 1.5f), Hp(block));
            else
                Assert.Equal(N5UnitBlock.Type.JAIL, block.typeMob);
        }
        for (int row = 1; row <= 2; row++)
        {
            int normal = Blocks().FindAll(b => b.tileZ == row && b.typeMob == N5UnitBlock.Type.NORMAL).Count;
            Assert.InRange(normal, 1, 3);
            Assert.Single(Blocks().FindAll(b => b.tileZ == row && b.typeMob == N5UnitBlock.Type.BOMB));
            Assert.Single(Blocks().FindAll(b => b.tileZ == row && b.typeMob == N5UnitBlock.Type.JAIL));
        }
        Assert.Equal("1", Master.textWave.text);
        Assert.Equal("2", Master.textLine.text);
        Assert.Equal("10", Master.textWaveLineEnd.text);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void ADragAimsHoldingLocksLiftingFiresAndASwipeDownRecalls()
    {
        StartNormalGame();
        Host.Touch(TouchPhase.Began, new Vector2(360f, 500f));
        Host.Frame();
        for (int i = 1; i <= 30; i++)
        {
            Host.Touch(TouchPhase.Moved, new Vector2(360f - i * 2f, 500f + i * 6f));
            Host.Frame();
        }
        Assert.Equal(N5UnitPlayer.PlayerState.AIM, Player.GetState());
        Assert.True(Player.guideLine.gameObject.activeSelf);
        Assert.True(Player.lineRenderer.gameObject.activeSelf);
        Vector3 aim = Player.guideLine.GetCurrentAimDirection();
        Assert.True(aim.x < 0f && aim.z > 0f, aim.ToString());

        for (int i = 0; i < 70; i++)
        {
            Host.Touch(TouchPhase.Moved, new Vector2(300f, 680f));
            Host.Frame();
        }
        Assert.Equal(N5UnitPlayer.PlayerState.AIM_LOCK, Player.GetState());

        Host.Touch(TouchPhase.Ended, new Vector2(300f, 680f));
        Host.Frame();
        Assert.True(RunUntil(() => Player.listUnitFired.Count > 0, 1f));
        Assert.False(Player.guideLine.gameObject.activeSelf);
        Assert.True(RunUntil(() => Player.GetState() == N5UnitPlayer.PlayerState.IDLE, 40f));
        // The knights are back: the enemy turn follows and the next stage's row comes in.
        Assert.True(RunUntil(() => Master.textLine.text == "3", 10f));

        Assert.True(RunUntil(() => Enemy.GetState() == N5EnemyForce.ForceState.ATTACK, 10f));
        Run("drag 360 500 380 700");
        Assert.True(RunUntil(() => Player.GetState() == N5UnitPlayer.PlayerState.WAIT, 2f));
        Run("drag 360 700 360 450 0.2");
        Assert.True(RunUntil(() => Player.GetState() == N5UnitPlayer.PlayerState.RETREAT, 1f));
        Assert.True(RunUntil(() => Player.GetState() == N5UnitPlayer.PlayerState.IDLE, 10f));
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void HitsLowerHealthAndKillsPayGoldAndExp()
    {
        StartNormalGame();
        Dictionary<N5UnitBlock, int> start = new Dictionary<N5UnitBlock, int>();
        foreach (N5UnitBlock block in Blocks())
            start[block] = Hp(block);
        bool wounded = false;
        for (int shot = 0; shot < 8 && (N5Inven.Static.haveGold == 0 || !wounded); shot++)
        {
            N5UnitBlock target = Blocks().Find(b => b.typeMob == N5UnitBlock.Type.NORMAL);
            if (target == null)
                break;
            ShootAt(target);
            foreach (N5UnitBlock block in Blocks())
                wounded |= start.ContainsKey(block) && Hp(block) > 0 && Hp(block) < start[block];
        }
        Assert.True(wounded);
        Assert.True(N5Inven.Static.haveGold > 0);
        Assert.True(N5Inven.Static.princessExp > 0);
        Assert.Equal(N5Inven.Static.haveGold.ToString(), Master.textGold.text);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void AFreedJailKnightJoinsAndABombHitsItsNeighbours()
    {
        StartNormalGame();
        int units = N5Inven.Static.GetUnitList().Count;
        // Each frame: the HP of each bomb's neighbours; when a bomb leaves the field short of the
        // castle row, each of them must have lost health or died a quarter second later.
        Dictionary<N5UnitBlock, Dictionary<N5UnitBlock, int>> around = new Dictionary<N5UnitBlock, Dictionary<N5UnitBlock, int>>();
        List<KeyValuePair<int, Dictionary<N5UnitBlock, int>>> pending = new List<KeyValuePair<int, Dictionary<N5UnitBlock, int>>>();
        int bombHits = 0, bombMisses = 0;
        Action watch = () =>
        {
            List<N5UnitBlock> now = Blocks();
            // Only bombs killed while the rows stand still (not moved in the quarter second).
            if (Enemy.GetState() != N5EnemyForce.ForceState.ATTACK)
                pending.Clear();
            foreach (KeyValuePair<N5UnitBlock, Dictionary<N5UnitBlock, int>> bomb in around)
                if (!now.Contains(bomb.Key) && bomb.Key.tileZ < 9 && bomb.Value.Count > 0 && Enemy.GetState() == N5EnemyForce.ForceState.ATTACK)
                    pending.Add(new KeyValuePair<int, Dictionary<N5UnitBlock, int>>(Host.FrameCount + 30, bomb.Value));
            foreach (KeyValuePair<int, Dictionary<N5UnitBlock, int>> due in pending.FindAll(p => p.Key <= Host.FrameCount))
            {
                foreach (KeyValuePair<N5UnitBlock, int> next in due.Value)
                    if (!now.Contains(next.Key) || Hp(next.Key) < next.Value)
                        bombHits++;
                    else
                        bombMisses++;
                pending.Remove(due);
            }
            around.Clear();
            foreach (N5UnitBlock bomb in now.FindAll(b => b.typeMob == N5UnitBlock.Type.BOMB))
            {
                around[bomb] = new Dictionary<N5UnitBlock, int>();
                foreach (N5UnitBlock next in now)
                    if (next != bomb && Mathf.Abs(next.tileX - bomb.tileX) <= 1 && Mathf.Abs(next.tileZ - bomb.tileZ) <= 1)
                        around[bomb][next] = Hp(next);
            }
        };
        for (int shot = 0; shot < 15 && (N5Inven.Static.GetUnitList().Count == units || bombHits == 0); shot++)
        {
            N5UnitBlock jail = Blocks().Find(b => b.typeMob == N5UnitBlock.Type.JAIL);
            N5UnitBlock bomb = Blocks().Find(b => b.typeMob == N5UnitBlock.Type.BOMB);
            N5UnitBlock target = jail && N5Inven.Static.GetUnitList().Count == units ? jail : bomb;
            if (target == null)
                break;
            ShootAt(target, watch);
            RunUntil(() => false, 1f, watch);
        }
        // The freed knight flies to the launcher and joins: a knight id of the jail's table.
        Assert.True(N5Inven.Static.GetUnitList().Count > units);
        Assert.Contains(N5Inven.Static.GetUnitList()[units].tableID, new[] { 10001, 10002, 10003, 10004, 10005, 20001, 20002, 20003, 20004, 20005,
            20011, 20012, 20013, 20014, 20015, 20021, 20022, 20023, 20024, 20025, 20031, 20032 });
        Assert.True(bombHits > 0);
        Assert.Equal(0, bombMisses);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void TheEnemyTurnMovesTheRowsAndAUnitAtTheCastleCostsHp()
    {
        StartNormalGame();
        N5UnitBlock front = Blocks().Find(b => b.tileZ == 2);
        float worldZ = front.transform.position.z;
        // No shot: the move timer ends the turn, the grid takes the row a tile on at once and
        // iTween MoveTo carries the block there.
        Assert.True(RunUntil(() => front.tileZ == 3, 25f));
        Assert.True(RunUntil(() => Mathf.Abs(front.transform.position.z - (worldZ - N5EnemyForce.constTileDepth)) < 0.01f, 2f));
        Assert.True(RunUntil(() => Master.textLine.text == "3", 5f));
        Assert.Equal("11", Master.textPricessHP.text);

        Assert.True(RunUntil(() => Master.textPricessHP.text != "11", 300f));
        Assert.InRange(int.Parse(Master.textPricessHP.text), 0, 10);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void TheLastStageOfWaveOneBreaksAndTheBossWaveSummonsAndPaysItsGems()
    {
        StartNormalGame(StrongPrincess);
        Assert.Equal("50", Master.textPricessHP.text);
        ShootUntil(() => Master.GetState() == N5GameMaster.GameState.BREAK);
        Assert.True(RunUntil(() => Master.GetState() == N5GameMaster.GameState.BREAK, 30f));
        Assert.True(RunUntil(() => Master.clearRoot.activeSelf, 5f));
        Assert.Equal(1, N5Application.Static.saveData.maxWave);
        Assert.Equal(2, N5Inven.Static.waveRecent);
        Assert.True(N5Inven.Static.haveGem >= 5);
        // The clear screen's ad gives its gems once.
        int gems = N5Inven.Static.haveGem;
        Run("press buttonClearWatchAd", "wait 1", "press buttonClearWatchAd", "wait 1");
        Assert.Equal(gems + N5Config.Static.storeGemNumberProductFree, N5Inven.Static.haveGem);

        Run("click N5GameMaster.ON_CLICK_NEXT_WAVE");
        Assert.True(RunUntil(() => Enemy.GetState() == N5EnemyForce.ForceState.ATTACK, 30f));
        Assert.Equal("2", Master.textWave.text);
        Assert.Contains(Blocks(), b => b.typeMob == N5UnitBlock.Type.NORMAL && Hp(b) == 12);

        // Data/boss has a row for wave 2: once its stages are cleared the boss comes (HP 30, row 3)
        // and summons ENEMY_01 with HP from 2 to 5.
        ShootUntil(() => Enemy.GetState() >= N5EnemyForce.ForceState.B_SPAWN || Master.GetState() != N5GameMaster.GameState.ON_GAME);
        Assert.True(RunUntil(() => Blocks().Exists(b => b.typeMob == N5UnitBlock.Type.BOSS) && Enemy.GetState() >= N5EnemyForce.ForceState.B_SPAWN, 5f),
            Enemy.GetState() + " " + Master.GetState() + " " + Master.textLine.text + " " + Master.textPricessHP.text);
        N5UnitBlock boss = Blocks().Find(b => b.typeMob == N5UnitBlock.Type.BOSS);
        Assert.Equal(3, boss.tileZ);
        Assert.Equal(30, Hp(boss));
        Assert.True(RunUntil(() => Blocks().Exists(b => b.typeMob == N5UnitBlock.Type.NORMAL), 10f));
        Run("wait 0.5");
        foreach (N5UnitBlock summon in Blocks().FindAll(b => b.typeMob == N5UnitBlock.Type.NORMAL && b.gameObject.activeSelf))
        {
            Assert.InRange(Hp(summon), 2, 5);
            Assert.InRange(summon.tileZ, 4, 7);
        }

        // The boss's reward_gem (5) flies up from the gem count as +5.
        gems = N5Inven.Static.haveGem;
        ShootUntil(() => Enemy.GetState() == N5EnemyForce.ForceState.B_END || Master.GetState() != N5GameMaster.GameState.ON_GAME);
        Text flying = null;
        Assert.True(RunUntil(() => (flying = Master.textHaveGemInGame.GetComponentInChildren<N5UIDigitEffect>()?.textDigit) != null, 10f));
        Assert.Equal("+5", flying.text);
        Assert.Equal(gems + 5, N5Inven.Static.haveGem);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void EnoughExpRaisesThePrincessLevel()
    {
        StartNormalGame(() => N5Inven.Static.princessExp = 19);
        bool popup = false;
        for (int shot = 0; shot < 10 && N5Inven.Static.princessLevel == 1; shot++)
            ShootAt(Blocks().Find(b => b.tileZ == Blocks().ConvertAll(x => x.tileZ).Max()), () => popup |= Master.levelupRoot.activeSelf);
        // Level 1 ends at 20 exp in Data/level: the popup, then level 2's HP and knight cap.
        Assert.Equal(2, N5Inven.Static.princessLevel);
        Assert.True(RunUntil(() => Master.textPrincessLevel.text == "2", 15f, () => popup |= Master.levelupRoot.activeSelf));
        Assert.True(popup);
        Assert.False(Master.levelupRoot.activeSelf);
        Assert.Equal("12", Master.textPricessHPMax.text);
        Assert.Equal("12", Master.textPricessHP.text);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void HpZeroEndsTheGameShowsTheResultAndKeepsTheBestWave()
    {
        StartNormalGame(() => N5Application.Static.saveData.maxWave = 4);
        Assert.True(RunUntil(() => Master.GetState() == N5GameMaster.GameState.END, 900f));
        Assert.Equal("0", Master.textPricessHP.text);
        Assert.Equal(N5EnemyForce.ForceState.END, Enemy.GetState());
        Assert.True(RunUntil(() => Master.resultRoot.activeSelf, 6f));
        Assert.Equal("1", Master.textResultStageNo.text);
        Assert.Equal("4", Master.textResultStageNoBest.text);
        Assert.True(RunUntil(() => Master.GetState() == N5GameMaster.GameState.IDLE, 10f));
        Assert.Empty(Host.Exceptions);

        Run("quit");
        Boot("S1_Load", 12f);
        Assert.Equal(4, N5Application.Static.saveData.maxWave);
        Assert.Equal(1, N5Inven.Static.waveRecent);
    }

    [Fact]
    public void ASwipeUpWhileTheKnightsFlyDoesNotRecall()
    {
        StartNormalGame();
        // A swipe up while the knights fly leaves them flying; they come back by themselves.
        Run("drag 360 500 380 700");
        Assert.True(RunUntil(() => Player.GetState() == N5UnitPlayer.PlayerState.WAIT, 2f));
        Run("drag 360 450 360 700 0.2");
        Assert.NotEqual(N5UnitPlayer.PlayerState.RETREAT, Player.GetState());
        Assert.True(RunUntil(() => Player.GetState() == N5UnitPlayer.PlayerState.IDLE, 40f, () => Assert.NotEqual(N5UnitPlayer.PlayerState.RETREAT, Player.GetState())));
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void WaveFourChangesTheTilesAndAMiniBossesShieldStopsAKnight()
    {
        StartNormalGame(() => N5Inven.Static.waveRecent = 4);
        // Theme 1 replaces theme 0's tile set; boss_mini_level 40 brings mini-bosses of 40 HP.
        Assert.Equal(1, Master.currentTileSet);
        Assert.True(Master.arrayLevelGrahpic[1].activeSelf);
        Assert.False(Master.arrayLevelGrahpic[0].activeSelf);
        N5UnitBlock mini = Blocks().Find(b => b.typeMob == N5UnitBlock.Type.LEADER);
        Assert.Equal(40, Hp(mini));

        // A knight shot at it hits the shielded front: the block mark shows and no HP is lost.
        int hpAtBlock = -1;
        ShootAt(mini, () =>
        {
            GameObject marks = GameObject.Find("BLOCK");
            for (int i = 0; hpAtBlock < 0 && marks && i < marks.transform.childCount; i++)
                if (marks.transform.GetChild(i).gameObject.activeSelf)
                    hpAtBlock = Hp(mini);
        });
        Assert.Equal(40, hpAtBlock);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void EachSpecialKnightShowsItsSkillInPlay()
    {
        // Data/knight's 20001 and 20041-20047 hold the skill types 1-6, 8 and 9, beside four normal knights.
        StartNormalGame(() =>
        {
            N5Inven.Static.princessLevel = 40;
            foreach (int id in new[] { 10002, 10003, 10004, 20001, 20041, 20042, 20043, 20044, 20045, 20046, 20047 })
                N5Inven.Static.AddUnitInGame(id);
            N5Inven.Static.waveRecent = 3;
            N5Application.Static.SaveGameRecent();
        });
        float speed = 0f;
        bool clone = false, jump = false, transfer = false;
        string critical = null;
        // The first shot's knights by table id: base damage, critical chance and critical damage.
        Dictionary<int, Tuple<int, float, float>> fired = new Dictionary<int, Tuple<int, float, float>>();
        int shot = 0;
        Action watch = () =>
        {
            foreach (N5UnitMyBase knight in Player.listUnitFired)
            {
                speed = Math.Max(speed, knight.GetComponent<Rigidbody>().velocity.magnitude);
                if (shot == 0)
                    fired[knight.tableId] = Tuple.Create(knight.GetBaseDamage(), knight.buffCriticalChance, knight.buffCriticalDamage);
            }
            clone |= Player.listUnitClone.Exists(k => k.tableId == 10001);
            GameObject marks = GameObject.Find("TELEPORT");
            for (int i = 0; marks && i < marks.transform.childCount; i++)
                jump |= marks.transform.GetChild(i).gameObject.activeSelf;
            transfer |= Blocks().Exists(b => b.graphicRoot.transform.localPosition.y > 1f);
            marks = GameObject.Find("CRITICAL");
            for (int i = 0; marks && i < marks.transform.childCount; i++)
                if (marks.transform.GetChild(i).gameObject.activeSelf)
                    critical = marks.transform.GetChild(i).GetComponentInChildren<Text>().text;
        };
        for (; shot < 20 && !(clone && jump && transfer && critical != null); shot++)
        {
            RunUntil(() => Blocks().Count > 0 && Enemy.GetState() == N5EnemyForce.ForceState.ATTACK, 10f);
            ShootAt(Blocks().Find(b => b.tileZ == Blocks().ConvertAll(x => x.tileZ).Max()), watch);
        }
        // BUFF_FORTRESS: 20043 joins the power of the three weakest normal knights to its own, plus
        // 50 %: (2 + 1 + 2 + 3) * 1.5; BUFF_CRITICAL and BUFF_CRITICAL_DAMAGE raise the critical
        // chance of the normal knight left (10004) by 30 % to 35 % and its critical damage by 40 %.
        Assert.Equal(12, fired[20043].Item1);
        Assert.Equal(10004, Assert.Single(fired.Keys, id => id < 20000));
        Assert.Equal(0.35f, fired[10004].Item2, 3);
        Assert.Equal(1.4f, fired[10004].Item3, 3);
        // BUFF_SPEED: 50 % faster flight; CLONE brings 10001s; JUMP_OVER leaves its teleport mark;
        // TRANSFER passes the damage on and its blocks jump.
        Assert.Equal(45f, speed, 1);
        Assert.True(clone);
        Assert.True(jump);
        Assert.True(transfer);
        // CRITICAL: 20001's critical hit deals skill_value2 (200 %) of its damage.
        Assert.Equal((fired[20001].Item1 * 2).ToString(), critical);
        Assert.Empty(Host.Exceptions);
    }
}
