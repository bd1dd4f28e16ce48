/*
 * Holds the player's inventory and progress in one scene component, reached through the static
 * Static field that Awake sets. Currency, princess level and experience, and wave and challenge
 * progress are kept in CSecureVar wrappers behind plain properties. Knights are Unit entries split
 * between an active list and a reserve list. Alongside them sit a list of every knight id ever
 * acquired and a dictionary of knight levels, and each cannon owns a list of cannon balls. Prices,
 * power, limits and kill points come from N5Data and N5Config tables, and several of them use the
 * princess level read through Static to pick the row.
 */
using UnityEngine;
using System.Collections.Generic;
using PelvovelGuard;

public class N5Inven : MonoBehaviour {
    public long goldDefault = 0;
    public int gemDefault = 0;

    /// <summary>
    /// Each value is read and written only through Get and Set of its wrapper; level, wave and
    /// challenge progress start at 1, and currency and experience start at 0.
    /// </summary>
    private PelvovelGuard.CSecureVar<int> securePrincessLevel = new PelvovelGuard.CSecureVar<int>(1);
    private PelvovelGuard.CSecureVar<long> securePrincessExp = new PelvovelGuard.CSecureVar<long>(0L);
    private PelvovelGuard.CSecureVar<long> secureGold = new PelvovelGuard.CSecureVar<long>(0L);
    private PelvovelGuard.CSecureVar<int> secureGem = new PelvovelGuard.CSecureVar<int>(0);
    private PelvovelGuard.CSecureVar<int> secureWaveRecent = new PelvovelGuard.CSecureVar<int>(1);

    private PelvovelGuard.CSecureVar<int> secureChallengeRecent1 = new PelvovelGuard.CSecureVar<int>(1);
    private PelvovelGuard.CSecureVar<int> secureChallengeRecent2 = new PelvovelGuard.CSecureVar<int>(1);
    private PelvovelGuard.CSecureVar<int> secureChallengeRecent3 = new PelvovelGuard.CSecureVar<int>(1);
    private PelvovelGuard.CSecureVar<int> secureChallengeRecent4 = new PelvovelGuard.CSecureVar<int>(1);
    private PelvovelGuard.CSecureVar<int> secureChallengeRecent5 = new PelvovelGuard.CSecureVar<int>(1);

    public int princessLevel
    {
        get
        {
            return securePrincessLevel.Get();
        }
        set
        {
            securePrincessLevel.Set(value);
        }
    }

    public long princessExp
    {
        get
        {
            return securePrincessExp.Get();
        }
        set
        {
            securePrincessExp.Set(value);
        }
    }

    public long haveGold
    {
        get { return secureGold.Get(); }
        set { secureGold.Set(value); }
    }

    public int haveGem
    {
        get 
        { 
            return secureGem.Get();
        }
        set 
        { 
            secureGem.Set(value);
        }
    }

    public int waveRecent
    {
        get { return secureWaveRecent.Get(); }
        set { secureWaveRecent.Set(value); }
    }

    public int challengeRecent1
    {
        get { return secureChallengeRecent1.Get(); }
        set { secureChallengeRecent1.Set(value); }
    }

    public int challengeRecent2
    {
        get { return secureChallengeRecent2.Get(); }
        set { secureChallengeRecent2.Set(value); }
    }

    public int challengeRecent3
    {
        get { return secureChallengeRecent3.Get(); }
        set { secureChallengeRecent3.Set(value); }
    }
    
    public int challengeRecent4
    {
        get { return secureChallengeRecent4.Get(); }
        set { secureChallengeRecent4.Set(value); }
    }

    public int challengeRecent5
    {
        get { return secureChallengeRecent5.Get(); }
        set { secureChallengeRecent5.Set(value); }
    }

    /// <summary>
    /// An owned knight entry identified only by its knight table id; the same id can appear in more
    /// than one Unit.
    /// </summary>
    public class Unit
    {
        private PelvovelGuard.CSecureVar<int> secureTableId = new PelvovelGuard.CSecureVar<int>();
        public Unit(int inTableId)
        {
            this.tableID = inTableId;
        }

        public int tableID
        {
            get { return secureTableId.Get(); }
            set { secureTableId.Set(value); }
        }
    }

    public class Cannon
    {
        private PelvovelGuard.CSecureVar<int> secureSlot = new PelvovelGuard.CSecureVar<int>();
        private List<N5Inven.CannonBall> listCannonBall = new List<N5Inven.CannonBall>();

        public Cannon(int inSlot)
        {
            this.cannonSlot = inSlot;
        }

        public int cannonSlot
        {
            get { return secureSlot.Get(); }
            set { secureSlot.Set(value); }
        }

        /// <summary>
        /// Returns the cannon's live list, so callers that add to it, as AddCannonball does, change
        /// the cannon directly.
        /// </summary>
        public List<N5Inven.CannonBall> GetBallList()
        {
            // Numbers each ball by its place in the list, which equipedSlot reports.
            for (int i = 0; i < listCannonBall.Count; ++i)
            {
                listCannonBall[i].equipedSlot = i;
            }
            return listCannonBall;
        }

        /// <summary>
        /// Matches only the same CannonBall instance, since CannonBall defines no equality of its
        /// own.
        /// </summary>
        public bool IsEquiped(N5Inven.CannonBall inBall)
        {
            return listCannonBall.Contains(inBall);
        }
    }

    public class CannonBall
    {
        private PelvovelGuard.CSecureVar<int> secureLevelBall = new PelvovelGuard.CSecureVar<int>();
        /// <summary>
        /// Set only by Cannon.GetBallList, so a newly added ball keeps 0 until the list is fetched
        /// again.
        /// </summary>
        public int equipedSlot;

        public CannonBall(int inLevel)
        {
            this.level = inLevel;
        }

        public int level
        {
            get { return secureLevelBall.Get(); }
            set { secureLevelBall.Set(value); }
        }
    }

    /// <summary>
    /// Active knights, knights held back past the active cap, ids ever acquired (kept free of
    /// duplicates), ids left out of attack power, and stored level per knight id.
    /// </summary>
    private List<Unit> listUnit = new List<Unit>();
    private List<Unit> listUnitReserve = new List<Unit>();
    public int haveUnitDefault = 1;
    private List<int> listUnitIdHad = new List<int>();

    private List<int> listUnitExclude = new List<int>();

    private Dictionary<int, int> dicUnitLevel = new Dictionary<int, int>();

    private List<Cannon> listCannon = new List<Cannon>();

    public static N5Inven Static;

    public void Reset()
    {
    }

    /// <summary>
    /// Below the knight's required princess level it costs gems; at or above that level it costs
    /// gold. For example, level 3 against a requirement of 5 compares haveGem with the gem price.
    /// </summary>
    public bool CanBuy(int kinghtId)
    {
        return Static.princessLevel < N5Data.Static.GetReqLevelFromKnightTable2(kinghtId)
            ? haveGem >= N5Data.Static.GetPriceGemFromKnightTable(kinghtId)
            : haveGold >= N5Data.Static.GetPriceGoldFromKnightTable(kinghtId);
    }

    public void AddUnitDefault()
    {
        // Replaces the whole active list with the single default knight; the reserve, levels and
        // acquired-id list are kept.
        listUnit.Clear();
        listUnit.Add(new Unit(N5Config.Static.defaultKnightId));

        if (!listUnitIdHad.Contains(N5Config.Static.defaultKnightId))
        {
            listUnitIdHad.Add(N5Config.Static.defaultKnightId);
        }
    }

    public void AddUnitInGame(int tableId)
    {
        // Only non-sp knights in the active list count toward the cap, which comes from the level
        // table at the current princess level; a new unit of any type goes active while that count
        // is below the cap.
        int numHaveUnit = GetHaveKnightActive();
        int maxActiveKnight = N5Data.Static.GetMaxKnightLevelTable(N5Inven.Static.princessLevel);
        if (numHaveUnit < maxActiveKnight)
        {
            listUnit.Add(new Unit(tableId));
        }
        else
        {
            listUnitReserve.Add(new Unit(tableId));
        }

        if (!listUnitIdHad.Contains(tableId))
        {
            listUnitIdHad.Add(tableId);
        }
    }

    /// <summary>
    /// Adds to the active list without the cap check that AddUnitInGame makes.
    /// </summary>
    public void AddUnitDirect(int tableId)
    {
        listUnit.Add(new Unit(tableId));

        if (!listUnitIdHad.Contains(tableId))
        {
            listUnitIdHad.Add(tableId);
        }
    }

    public void AddUnitReserveDirect(int tableId)
    {
        listUnitReserve.Add(new Unit(tableId));

        if (!listUnitIdHad.Contains(tableId))
        {
            listUnitIdHad.Add(tableId);
        }
    }

    /// <summary>
    /// Fills open active slots from the reserve with its strongest knights. Both lists sort
    /// ascending by power, so the last reserve entry is the strongest. For example, a cap of 4 with
    /// two active non-sp knights and reserve powers [10, 30, 50] moves 50, then 30. It never moves
    /// active knights back when they are over the cap.
    /// </summary>
    public void RecalculateKnightInven()
    {
        int numHaveUnit = GetHaveKnightActive();
        int maxKnight = N5Data.Static.GetMaxKnightLevelTable(N5Inven.Static.princessLevel);

        listUnit.Sort(delegate(Unit leftUnit, Unit rightUnit)
        {
            return N5Data.Static.GetPowerFromKnightTable(leftUnit.tableID)
                .CompareTo(N5Data.Static.GetPowerFromKnightTable(rightUnit.tableID));
        });

        listUnitReserve.Sort(delegate(Unit leftUnit, Unit rightUnit)
        {
            return N5Data.Static.GetPowerFromKnightTable(leftUnit.tableID)
                .CompareTo(N5Data.Static.GetPowerFromKnightTable(rightUnit.tableID));
        });

        if (maxKnight > numHaveUnit
            && listUnitReserve.Count > 0)
        {
            // The number of moves is fixed before the loop starts, and the inner check stops the
            // moves once the reserve is empty.
            for (int i = 0; i < (maxKnight - numHaveUnit); ++i)
            {
                if (listUnitReserve.Count > 0)
                {
                    Unit knightUnit = listUnitReserve[listUnitReserve.Count - 1];
                    listUnit.Add(knightUnit);
                    listUnitReserve.Remove(knightUnit);
                }
            }
        }

        // Sorts again because moved knights were appended at the end, out of power order.
        listUnit.Sort(delegate(Unit leftUnit, Unit rightUnit)
        {
            return N5Data.Static.GetPowerFromKnightTable(leftUnit.tableID)
                .CompareTo(N5Data.Static.GetPowerFromKnightTable(rightUnit.tableID));
        });

        listUnitReserve.Sort(delegate(Unit leftUnit, Unit rightUnit)
        {
            return N5Data.Static.GetPowerFromKnightTable(leftUnit.tableID)
                .CompareTo(N5Data.Static.GetPowerFromKnightTable(rightUnit.tableID));
        });
    }

    /// <summary>
    /// The getters below return the live collections, so changes made by callers change the
    /// inventory itself.
    /// </summary>
    public List<Unit> GetUnitList()
    {
        return listUnit;
    }

    public List<int> GetUnitIdListHad()
    {
        return listUnitIdHad;
    }

    public List<int> GetUnitIdListExclude()
    {
        return listUnitExclude;
    }

    public List<Unit> GetUnitListReserve()
    {
        return listUnitReserve;
    }

    // return unit level
    public Dictionary<int, int> GetUnitLevelDictionary()
    {
        return dicUnitLevel;
    }

    public List<Cannon> GetCannonList()
    {
        return listCannon;
    }

    /// <summary>
    /// Returns the first cannon whose slot matches, or null.
    /// </summary>
    public Cannon GetCannonFromSlot(int inSlot)
    {
        Cannon cannon = null;

        foreach(Cannon c in listCannon)
        {
            if (c.cannonSlot == inSlot)
            {
                cannon = c;
                break;
            }
        }

        return cannon;
    }

    /// <summary>
    /// Does nothing if a cannon already holds the slot; otherwise the new cannon starts with one
    /// level-0 ball.
    /// </summary>
    public void AddDefaultCannon(int inSlot)
    {
        List<Cannon> listCannon = GetCannonList();

        foreach(Cannon c in listCannon)
        {
            if (c.cannonSlot == inSlot)
            {
                return;
            }
        }

        Cannon newCannon = new Cannon(inSlot);
        listCannon.Add(newCannon);
        AddCannonball(inSlot);
    }

    /// <summary>
    /// Returns null when no cannon holds inSlot; otherwise it appends a level-0 ball to that
    /// cannon's own list.
    /// </summary>
    public CannonBall AddCannonball(int inSlot)
    {
        CannonBall ball = null;
        Cannon cannon = GetCannonFromSlot(inSlot);
        if (cannon != null)
        {
            List<CannonBall> listBall = cannon.GetBallList();
            ball = new CannonBall(0);
            listBall.Add(ball);
        }

        return ball;
    }

    /// <summary>
    /// A knight with no entry reports level 0.
    /// </summary>
    public int GetKnightLevel(int unitId)
    {
        int level = 0;

        if (dicUnitLevel.ContainsKey(unitId))
        {
            level = dicUnitLevel[unitId];
        }

        return level;
    }

    public void SetKnightLevel(int unitId, int unitLevel)
    {
        if (dicUnitLevel.ContainsKey(unitId))
        {
            dicUnitLevel[unitId] = unitLevel;
        }
        else
        {
            dicUnitLevel.Add(unitId, unitLevel);
        }
    }

    /// <summary>
    /// True while the stored level is below the maximum for the knight's upgrade id; a knight with
    /// no stored level counts as 0.
    /// </summary>
    public bool CanUpgrade(int knightId)
    {
        int upgradeId = N5Data.Static.GetUpgradeFromKnightTable(knightId);
        int upgradeMax = N5Data.Static.GetUpgradeMax(upgradeId);
        int level = GetKnightLevel(knightId);
        return upgradeMax > level;
    }

    public bool HaveAlreadyKnight(int knightId)
    {
        return listUnitIdHad.Contains(knightId);
    }


    /// <summary>
    /// Sums table power at each active knight's stored level, skipping ids in the exclude list;
    /// reserve knights add nothing.
    /// </summary>
    public int GetAttackPower()
    {
        int attack = 0;
        foreach (Unit unit in listUnit)
        {
            if (!listUnitExclude.Contains(unit.tableID))
            {
                int level = Static.GetKnightLevel(unit.tableID);
                int power = N5Data.Static.GetPowerFromKnightTable(unit.tableID, level);
                attack += power;
            }
        }

        return attack;
    }

    public int GetKillPoint(int levelOfMob, N5UnitBlock.Type typeOfMob, int inStage, int inWave)
    {
        float killPoint = 0;
        // In challenge mode the wave is the table wave of levelOfMob divided by 3 with integer
        // division, raised to at least 1. For example, a table wave of 7 gives 2, and 2 gives 0,
        // which becomes 1. inStage is not read.
        if (N5GameMaster.gameMode == GameMode.CHALLENGE)
        {
            inWave = N5Data.Static.GetWaveFromStage(levelOfMob) / 3;
            if (inWave < 1)
            {
                inWave = 1;
            }
        }

        // The multiplier depends on mob type: NORMAL 1, LEADER 1.8, BOSS 2.2, GOLD 4.0, and any
        // other type scores 0. For example, a base of 10 at wave 3 for a LEADER gives 54.
        if (typeOfMob == N5UnitBlock.Type.NORMAL)
        {
            killPoint = (float)N5Config.Static.baseKillPoint * (float)inWave;
        }

        if (typeOfMob == N5UnitBlock.Type.LEADER)
        {
            killPoint = (float)N5Config.Static.baseKillPoint * (float)inWave * 1.8f;
        }

        if (typeOfMob == N5UnitBlock.Type.BOSS)
        {
            killPoint = (float)N5Config.Static.baseKillPoint * (float)inWave * 2.2f;
        }

        if (typeOfMob == N5UnitBlock.Type.GOLD)
        {
            killPoint = (float)N5Config.Static.baseKillPoint * (float)inWave * 4.0f;
        }


        // Mathf.RoundToInt rounds exact halves to the even integer.
        return Mathf.RoundToInt(killPoint);
    }

    /// <summary>
    /// Thunder and spear-trap costs come from the level table at the current princess level; the
    /// heal cost is a fixed config value.
    /// </summary>
    public int GetSpellCostThunder()
    {
        return N5Data.Static.GetCostFromLevelTable_Skill1(N5Inven.Static.princessLevel);
    }

    public int GetSpellCostSpearTrap()
    {
        return N5Data.Static.GetCostFromLevelTable_Skill2(N5Inven.Static.princessLevel);
    }

    public int GetSpellCostHeal()
    {
        return N5Config.Static.spellCostGoldHeal;
    }

    public int GetWatchAdReward(int inLevel)
    {
        return N5Data.Static.GetAdRewardLevelTable(inLevel);
    }

    /// <summary>
    /// Counts non-sp knights across both lists; GetHaveKnightActive below counts only the active
    /// list, and that is the count the cap checks use.
    /// </summary>
    public int GetHaveKnight()
    {
        int numHave = 0;
        foreach (Unit unit in listUnit)
        {
            if (!N5Data.Static.IsTypeFromKnightTable("sp", unit.tableID))
            {
                numHave++;
            }
        }

        foreach (Unit unit in listUnitReserve)
        {
            if (!N5Data.Static.IsTypeFromKnightTable("sp", unit.tableID))
            {
                numHave++;
            }
        }

        return numHave;
    }

    public int GetHaveKnightActive()
    {
        int numHave = 0;
        foreach (Unit unit in listUnit)
        {
            if (!N5Data.Static.IsTypeFromKnightTable("sp", unit.tableID))
            {
                numHave++;
            }
        }

        return numHave;
    }

    void Awake()
    {
        // Static points at the most recently woken instance, and several methods read the princess
        // level through it rather than through this.
        Static = this;
    }

    void OnDestroy()
    {
    }
}
