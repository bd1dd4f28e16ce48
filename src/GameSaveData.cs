/*
 * Keeps the game's progress in two places: this object's own tip, guide and review counters, and
 * the shared N5Inven.Static state such as level, gold, units, upgrades and cannons.
 * SaveToPlayerPrefs and LoadFromPlayerPrefs cover the counters plus level, experience, gold and
 * gems. SaveGameRecent and LoadGameRecent cover wave, challenges, unit lists, upgrade levels,
 * exclusions and cannons, each under its own key. DataToString packs the inventory into one backup
 * string of '@T#'-joined sections, and StringToData parses it back, overwrites the shared state,
 * persists it through both save paths and broadcasts a UI refresh. Every key goes through
 * SetString and GetString, except the ad timer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Text.RegularExpressions;

public class GameSaveData
{
    private const string seperator = "@#";
    private const string seperatorSub = "@@";        //  슬롯 내부 커스텀.
    private const string seperatorTop = "@T#";       //  메인 데이터 구분자.

    /// <summary>
    /// Key under which the counter string from ToStringForSave is stored; SetString and GetString
    /// append the encrypted suffix to it.
    /// </summary>
    public const string saveFileName = "N05_savedata";

    /// <summary>
    /// Written as the first field of the upgrade and cannon sections by DataToString and matched
    /// again by StringToData to tell the sections apart.
    /// </summary>
    private const string constBackupTagKnightUpgrade = "_TAG_KNIGHT_UPGRADE";
    private const string constBackupTagCannon = "_TAG_CANNON";

    /// <summary>
    /// Set only after FromString has parsed a stored counter string.
    /// </summary>
    public bool dataInited = false;

    public int maxWave;
    public int playTime = 0;
    public int doneReview = 0;
    public int prevReviewPopup = 0;
    public int language;
    public int doneTip = 0;

    /// <summary>
    /// Filled from the sixth piece of a loaded counter string; ToStringForSave writes the current
    /// clock time in that position rather than this field.
    /// </summary>
    public DateTime saveTime;

    public int clearWaveTimes = 0;           //  웨이브 클리어 횟수.

    public int prevSharePopup = 0;  //  이전 SNS첨부 시각.

    public int tipSkillDisplay2 = 0;   
    public int tipSkillDisplay3 = 0;
    public int tipSkillDisplay1 = 0;
    public int tipKnightManageDisplay = 0;
    public int guideKnightManageRemoveDisplay = 0;
    public int guideUseMethoDisplay = 0;
    public int guideUseKnightManageDisplay = 0;
    public int guideUseSpearDisplay = 0;

    public int guideKnightUpgrade = 0;

    public int guideKnightManageCannon = 0;
    public int guideKnightManageCannonPurchase = 0;
    public int guideKnightManageCannonUpgrade = 0;

    /// <summary>
    /// Time of the last ad, which GetRemainAdDisplayTime compares with
    /// N5Config.Static.adDisplayInterval; stays at DateTime's default until LoadAdDisplayTime or
    /// SaveADDisplayTime runs.
    /// </summary>
    private DateTime lastAdDisplay;

    /// <summary>
    /// Builds a "@#"-joined string of twenty values in a fixed order, such as "12@#3600@#0@#...",
    /// that FromString reads back purely by position. A new value has to be appended here and read
    /// at the same index in FromString.
    /// </summary>
    string ToStringForSave()
    {
        string retString = string.Empty;

        //  값만 저장.

        retString += maxWave.ToString();
        retString += seperator;

        retString += playTime.ToString();
        retString += seperator;

        retString += doneReview.ToString();
        retString += seperator;

        retString += prevReviewPopup.ToString();
        retString += seperator;

        retString += doneTip.ToString();
        retString += seperator;

        // Written in the invariant culture's date format, which DateTime.Parse in FromString reads.
        retString += DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture);
        retString += seperator;

        retString += clearWaveTimes.ToString();
        retString += seperator;

        retString += prevSharePopup.ToString();
        retString += seperator;

        retString += tipSkillDisplay2.ToString();
        retString += seperator;

        retString += tipSkillDisplay3.ToString();
        retString += seperator;

        retString += tipSkillDisplay1.ToString();
        retString += seperator;

        retString += tipKnightManageDisplay.ToString();
        retString += seperator;

        retString += guideKnightManageRemoveDisplay.ToString();
        retString += seperator;

        retString += guideUseMethoDisplay.ToString();
        retString += seperator;

        retString += guideUseKnightManageDisplay.ToString();
        retString += seperator;

        retString += guideUseSpearDisplay.ToString();
        retString += seperator;

        retString += guideKnightUpgrade.ToString();
        retString += seperator;

        retString += guideKnightManageCannon.ToString();
        retString += seperator;

        retString += guideKnightManageCannonPurchase.ToString();
        retString += seperator;

        // The last value gets no trailing separator, so a complete string splits into exactly
        // twenty pieces.
        retString += guideKnightManageCannonUpgrade.ToString();

        return retString;
    }

    /// <summary>
    /// Assigns pieces by position, and each field is read only if the split has enough pieces, so a
    /// shorter string leaves the remaining fields as they were. A piece that is not a number makes
    /// int.Parse or DateTime.Parse throw, nothing here catches it, and the fields before that piece
    /// stay assigned.
    /// </summary>
    void FromString(string inStringData)
    {
        string[] split = Regex.Split(inStringData, seperator);

        int idx = 0;
        if (split.Length >= 1)
        { this.maxWave = int.Parse(split[idx++]); }
        if (split.Length >= 2)
        { this.playTime = int.Parse(split[idx++]); }
        if (split.Length >= 3)
        { this.doneReview = int.Parse(split[idx++]); }
        if (split.Length >= 4)
        { this.prevReviewPopup = int.Parse(split[idx++]); }
        if (split.Length >= 5)
        { this.doneTip = int.Parse(split[idx++]); }
        if (split.Length >= 6)
        { this.saveTime = DateTime.Parse(split[idx++], System.Globalization.CultureInfo.InvariantCulture); }
        if (split.Length >= 7)
        { this.clearWaveTimes = int.Parse(split[idx++]); }
        if (split.Length >= 8)
        { this.prevSharePopup = int.Parse(split[idx++]); }

        if (split.Length >= 9)
        { this.tipSkillDisplay2 = int.Parse(split[idx++]); }
        if (split.Length >= 10)
        { this.tipSkillDisplay3 = int.Parse(split[idx++]); }
        if (split.Length >= 11)
        { this.tipSkillDisplay1 = int.Parse(split[idx++]); }
        if (split.Length >= 12)
        { this.tipKnightManageDisplay = int.Parse(split[idx++]); }
        if (split.Length >= 13)
        { this.guideKnightManageRemoveDisplay = int.Parse(split[idx++]); }
        if (split.Length >= 14)
        { this.guideUseMethoDisplay = int.Parse(split[idx++]); }
        if (split.Length >= 15)
        { this.guideUseKnightManageDisplay = int.Parse(split[idx++]); }
        if (split.Length >= 16)
        { this.guideUseSpearDisplay = int.Parse(split[idx++]); }
        if (split.Length >= 17)
        { this.guideKnightUpgrade = int.Parse(split[idx++]); }
        if (split.Length >= 18)
        { this.guideKnightManageCannon = int.Parse(split[idx++]); }
        if (split.Length >= 19)
        { this.guideKnightManageCannonPurchase = int.Parse(split[idx++]); }
        if (split.Length >= 20)
        { this.guideKnightManageCannonUpgrade = int.Parse(split[idx++]); }

        // Reached only when every present piece parsed.
        this.dataInited = true;
    }


    //   비정상 백업처리.

    bool IsBackupTagKnightUpgrade(string tokenTop)
    {
        // Treats a section as upgrade data when its first "@#" piece is the upgrade tag, or when
        // that piece is longer than one character and contains no "_TAG" at all. For example,
        // "101@@102@#3@@5" has the first piece "101@@102" and returns true.
        string[] split = Regex.Split(tokenTop, seperator);
        if (split.Length > 0 && split[0] == constBackupTagKnightUpgrade)
        {
            return true;
        }

        if (split.Length > 0 && split[0].Length > 1 && split[0].Contains("_TAG") == false)
        {
            return true;
        }
        return false;
    }

    bool IsBackupTagCannon(string tokenTop)
    {
        // Matches only a section whose first "@#" piece is exactly the cannon tag.
        string[] split = Regex.Split(tokenTop, seperator);
        if (split.Length > 0 && split[0] == constBackupTagCannon)
        {
            return true;
        }
        return false;
    }


    string RemoveBackupTagToekn(string tokenPrev)
    {
        string result = string.Empty;

        string[] split = Regex.Split(tokenPrev, seperator);
        int count = 0;
        foreach (var item in split)
        {
            if (item.Contains("_TAG") == false)
            {
                result += item;
                if (count < split.Length - 1)
                {
                    result += seperator;
                }
            }
        }

        return result;
    }


    //  PP.

    public bool StringToData(string inDataString)
    {
        // Parses a DataToString backup and replaces the shared inventory with it. Returns false
        // for null input, for fewer than three fields in the first section, or for a unit id that
        // fails to parse. A bad number in the first five fields or in the upgrade or cannon
        // sections throws instead. On a false return, values already overwritten stay as they are
        // and nothing is saved.
        if (inDataString == null)
        { return false; }

        // Section 0 holds the core fields, and later sections are the tagged blocks, e.g.
        // "12@#3400@#5000@#30@#7@#1001@@1002@#2001@T#_TAG_KNIGHT_UPGRADE@#1001@#3@T#_TAG_CANNON@#1@@2@@4".
        string[] splitTop = Regex.Split(inDataString, seperatorTop);

        //  val count check.

        if (splitTop.Length < 1)
        {
            return false;
        }

        inDataString = splitTop[0];

        // Level, experience and gold are required. Gems, wave, units and reserve units are
        // optional and are read in that order.
        string[] split = Regex.Split(inDataString, seperator);

        //  val count check.

        if (split.Length < 3)
        {
            return false;
        }

        int idx = 0;
        if (split.Length >= 1)
        { N5Inven.Static.princessLevel = int.Parse(split[idx++]); }
        if (split.Length >= 2)
        { N5Inven.Static.princessExp = long.Parse(split[idx++]); }
        if (split.Length >= 3)
        { N5Inven.Static.haveGold = long.Parse(split[idx++]); }
        if (split.Length >= 4)
        { N5Inven.Static.haveGem = int.Parse(split[idx++]); }
        if (split.Length >= 5)
        { N5Inven.Static.waveRecent = int.Parse(split[idx++]); }

        List<N5Inven.Unit> unitList = N5Inven.Static.GetUnitList();
        List<N5Inven.Unit> unitListReserve = N5Inven.Static.GetUnitListReserve();
        Dictionary<int, int> unitLevelDic = null;
        List<N5Inven.Cannon> cannonList = null;

        //  유닛.

        if (split.Length >= 6)
        {
            // Unit ids are joined by "@@", and each positive id goes through AddUnitDirect after
            // the list is cleared. An empty field splits into one empty piece, which is skipped.
            string[] unitString = Regex.Split(split[idx++], seperatorSub);

            //  유닛.
            if (unitString.Length > 0)
            {
                unitList.Clear();
                foreach (var item in unitString)
                {
                    try
                    {
                        int key = string.IsNullOrEmpty(item) ? 0 : int.Parse(item);
                        if (key > 0)
                        {
                            N5Inven.Static.AddUnitDirect(key);
                        }
                    }
                    catch (Exception)
                    {
                        // Level, experience, gold, gems, wave and the cleared unit list are not
                        // restored on this path.
                        return false;
                    }
                }
            }
        }

        // Cleared even when the backup has no reserve field, so a backup with five or six fields
        // ends with no reserve units.
        unitListReserve.Clear();

        //  유닛 예비.
        if (split.Length >= 7)
        {
            // The reserve ids are read only when the first entry has at least two characters. An
            // empty field, or one starting with a single-digit id, adds nothing.
            string[] unitStringR = Regex.Split(split[idx++], seperatorSub);

            //  유닛.
            if (unitStringR.Length > 0 && unitStringR[0] != string.Empty && unitStringR[0].Length > 1)
            {
                foreach (var item in unitStringR)
                {
                    try
                    {
                        int key = int.Parse(item);
                        if (key > 0)
                        {
                            N5Inven.Static.AddUnitReserveDirect(key);
                        }
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
            }
        }

        // Upgrade levels and cannons are always cleared here, so a backup without those sections
        // leaves both empty.
        unitLevelDic = N5Inven.Static.GetUnitLevelDictionary();
        unitLevelDic.Clear();
        cannonList = N5Inven.Static.GetCannonList();
        cannonList.Clear();

        if (splitTop.Length >= 2)
        {
            // 기사 업그레이드.

            for (int i = 1; i < splitTop.Length; i++)
            {
                string tokenTop = splitTop[i];

                // After this branch tokenTop has lost its tag, so the cannon check below does not
                // match the same section again.
                if (IsBackupTagKnightUpgrade(tokenTop) == true)
                {
                    tokenTop = RemoveBackupTagToekn(tokenTop);
                    split = Regex.Split(tokenTop, seperator);

                    if (split.Length >= 2)  //  실패하지 않을 것.
                    {
                        // Keys and levels sit in two parallel "@@" lists paired by index:
                        // "1001@@1002" with "3@@5" gives 1001→3 and 1002→5. Lists of different
                        // lengths are ignored. Dictionary.Add throws if a key repeats, including
                        // across two upgrade sections.
                        string[] keyArray = Regex.Split(split[0], seperatorSub);
                        string[] valueArray = Regex.Split(split[1], seperatorSub);
                        if (keyArray.Length > 0 && keyArray.Length == valueArray.Length)
                        {
                            for (int k = 0; k < keyArray.Length; k++)
                            {
                                var intKey = int.Parse(keyArray[k]);
                                var intVal = int.Parse(valueArray[k]);

                                unitLevelDic.Add(intKey, intVal);
                            }
                        }
                    }
                }

                if (IsBackupTagCannon(tokenTop) == true)
                {
                    tokenTop = RemoveBackupTagToekn(tokenTop);
                    split = Regex.Split(tokenTop, seperator);

                    if (split.Length >= 1)
                    {
                        // Each "@#" piece is one cannon: the first "@@" item is its slot and the
                        // rest are ball levels, so "1@@2@@4" makes cannon 1 with balls of level 2
                        // and 4. Empty pieces, such as the one after the trailing separator, are
                        // skipped.
                        foreach (var item in split)
                        {
                            var cannonKey = Regex.Split(item, seperatorSub);

                            var cannonKeyStr = cannonKey[0];
                            if (!string.IsNullOrEmpty(cannonKeyStr))
                            {
                                N5Inven.Cannon cannon = new N5Inven.Cannon(int.Parse(cannonKeyStr));

                                List<N5Inven.CannonBall> ballList = cannon.GetBallList();
                                for (int k = 1; k < cannonKey.Length; k++)
                                {
                                    cannonKeyStr = cannonKey[k];
                                    if (!string.IsNullOrEmpty(cannonKeyStr))
                                    {
                                        N5Inven.CannonBall ball = new N5Inven.CannonBall(int.Parse(cannonKey[k]));

                                        ballList.Add(ball);
                                    }
                                }

                                cannonList.Add(cannon);
                            }
                        }
                    }
                }
            }
        }

        // The restored state is written through both save paths so it persists. EVENT_REFRESH_UI
        // is then broadcast for listeners to pick up the new values.
        SaveToPlayerPrefs();
        SaveGameRecent();

        LsEventListener.Broadcast("EVENT_REFRESH_UI");

        return true;
    }



    public string DataToString()
    {
        //  버전간 충돌 가능성 있음.

        string retString = string.Empty;

        retString += N5Inven.Static.princessLevel.ToString();
        retString += seperator;

        retString += N5Inven.Static.princessExp.ToString();
        retString += seperator;

        retString += N5Inven.Static.haveGold.ToString();
        retString += seperator;

        retString += N5Inven.Static.haveGem.ToString();
        retString += seperator;

        retString += N5Inven.Static.waveRecent.ToString();
        retString += seperator;

        //  유닛 관련.

        List<N5Inven.Unit> unitList = N5Inven.Static.GetUnitList();
        List<N5Inven.Unit> unitListReserve = N5Inven.Static.GetUnitListReserve();

        for (int i = 0; i < unitList.Count; i++)
        {
            retString += unitList[i].tableID.ToString();
            if (i < unitList.Count - 1)
            {
                retString += seperatorSub;
            }
        }
        // The reserve field that follows has no trailing separator, so a backup without upgrades
        // or cannons ends with it.
        retString += seperator;

        for (int i = 0; i < unitListReserve.Count; i++)
        {
            retString += unitListReserve[i].tableID.ToString();
            if (i < unitListReserve.Count - 1)
            {
                retString += seperatorSub;
            }
        }

        // Keys and levels are written from the same enumeration, so the nth key in the first list
        // matches the nth level in the second.
        Dictionary<int, int> upgrade = N5Inven.Static.GetUnitLevelDictionary();
        if (upgrade.Count > 0)
        {
            retString += seperatorTop;
            retString += constBackupTagKnightUpgrade;
            retString += seperator;

            var possibleKey = string.Empty;
            var possibleVal = string.Empty;

            int count = 0;
            foreach (var key in upgrade.Keys)
            {
                possibleKey += key.ToString();

                int val = upgrade[key];
                possibleVal += val.ToString();

                if (count < upgrade.Count - 1)
                {
                    possibleKey += seperatorSub;
                    possibleVal += seperatorSub;
                }

                count++;
            }

            retString += possibleKey;
            retString += seperator;
            retString += possibleVal;
        }

        var cannonList = N5Inven.Static.GetCannonList();
        if (cannonList.Count > 0)
        {
            retString += seperatorTop;
            retString += constBackupTagCannon;
            retString += seperator;

            string tag = string.Empty;
            int count = 0;

            // Each cannon is written as its slot, "@@", then its ball levels joined by "@@", with
            // "@#" between cannons, e.g. "1@@2@@4@#3@@1". A cannon with no balls ends in a bare
            // "@@".
            foreach (var item in cannonList)
            {
                tag += item.cannonSlot.ToString();

                tag += seperatorSub;

                int ballIndex = 0;
                var ballList = item.GetBallList();
                foreach (var ball in ballList)
                {
                    tag += ball.level.ToString();
                    if (ballIndex < ballList.Count - 1)
                    {
                        tag += seperatorSub;
                    }
                    ballIndex++;
                }

                if (count < cannonList.Count - 1)
                {
                    tag += seperator;
                }

                count++;
            }

            retString += tag;
        }

        Debug.LogWarning(retString);

        return retString;
    }

    /// <summary>
    /// Stores the counter string and also copies level, experience, gold and gems under their own
    /// keys, which LoadFromPlayerPrefs reads after the counter string.
    /// </summary>
    public void SaveToPlayerPrefs()
    {
        GameSaveData.SetString(GameSaveData.saveFileName, this.ToStringForSave());

        SetString("_PRINCESS_LEVEL", "" + N5Inven.Static.princessLevel);
        SetString("_PRINCESS_EXP", "" + N5Inven.Static.princessExp);
        SetString("_GOLD_RECENT", "" + N5Inven.Static.haveGold);
        SetString("_HAVE_GEM", "" + N5Inven.Static.haveGem);

        // PlayerPrefs.Save writes pending preference changes to disk now instead of waiting for
        // application quit.
        PlayerPrefs.Save();
    }

    public void LoadFromPlayerPrefs()
    {
        // "EMPTY" marks a missing key, so FromString runs only when a counter string exists.
        string resultString = GameSaveData.GetString(GameSaveData.saveFileName, "EMPTY");

        if (resultString != "EMPTY")
        {
            FromString(resultString);
        }

        // Level and experience keep their current values when their keys are missing, while gems
        // and gold below fall back to gemDefault and goldDefault.
        resultString = GetString("_PRINCESS_LEVEL", "EMPTY");
        if (resultString != "EMPTY")
        { N5Inven.Static.princessLevel = int.Parse(resultString); }

        resultString = GetString("_PRINCESS_EXP", "EMPTY");
        if (resultString != "EMPTY")
        { N5Inven.Static.princessExp = long.Parse(resultString); }

        resultString = GetString("_HAVE_GEM", "EMPTY");
        if (resultString != "EMPTY")
        { N5Inven.Static.haveGem = int.Parse(resultString); }
        else
        { N5Inven.Static.haveGem = N5Inven.Static.gemDefault; }

        resultString = GetString("_GOLD_RECENT", "EMPTY");
        if (resultString != "EMPTY")
        { N5Inven.Static.haveGold = long.Parse(resultString); }
        else
        { N5Inven.Static.haveGold = N5Inven.Static.goldDefault; }
    }

    /// <summary>
    /// Writes each list with "@#" after every entry, so two units become "1001@#1002@#".
    /// LoadGameRecent expects exactly this layout.
    /// </summary>
    public void SaveGameRecent()
    {
        // 현재 진행 중이던 웨이브, 보유 중인 캐릭터들 중 출전시키고 있는 캐릭터 정보 저장.

        SetString("_WAVE_RECENT", N5Inven.Static.waveRecent.ToString());
        SetString("_CHALLENGE_1", N5Inven.Static.challengeRecent1.ToString());
        SetString("_CHALLENGE_2", N5Inven.Static.challengeRecent2.ToString());
        SetString("_CHALLENGE_3", N5Inven.Static.challengeRecent3.ToString());
        SetString("_CHALLENGE_4", N5Inven.Static.challengeRecent4.ToString());
        SetString("_CHALLENGE_5", N5Inven.Static.challengeRecent5.ToString());

        {
            string holdTagName = "_HAVE_UNIT";
            string holdTagValue = "";

            List<N5Inven.Unit> unitList = N5Inven.Static.GetUnitList();
            foreach (var item in unitList)
            {
                holdTagValue += item.tableID.ToString(); holdTagValue += seperator;
            }

            SetString(holdTagName, holdTagValue);
        }

        {
            string holdTagName = "_HAVE_UNIT_RESERVE";
            string holdTagValue = "";

            List<N5Inven.Unit> unitList = N5Inven.Static.GetUnitListReserve();
            foreach (var item in unitList)
            {
                holdTagValue += item.tableID.ToString(); holdTagValue += seperator;
            }

            SetString(holdTagName, holdTagValue);
        }

        {
            //  유닛 강화.

            string holdTagNameKey = "_HAVE_UNIT_LEVEL_ID";
            string holdTagNameValue = "_HAVE_UNIT_LEVEL_CURRENT";

            string holdTagValueKey = "";
            string holdTagValueValue = "";

            // Keys and levels go into two keys from the same enumeration, which keeps them aligned
            // by index.
            Dictionary<int, int> unitUpgraded = N5Inven.Static.GetUnitLevelDictionary();
            foreach (var key in unitUpgraded.Keys)
            {
                int value = unitUpgraded[key];

                holdTagValueKey += key.ToString(); holdTagValueKey += seperator;
                holdTagValueValue += value.ToString(); holdTagValueValue += seperator;
            }

            SetString(holdTagNameKey, holdTagValueKey);
            SetString(holdTagNameValue, holdTagValueValue);
        }

        //  제외 유닛.

        {
            string holdTagName = "_EXCLUDE_FROM_WAR";
            string holdTagValue = "";

            List<int> excludeUnitId = N5Inven.Static.GetUnitIdListExclude();
            foreach (var item in excludeUnitId)
            {
                holdTagValue += item.ToString(); holdTagValue += seperator;
            }

            SetString(holdTagName, holdTagValue);
        }

        //  대포알 강화.

        {
            // Slots and ball levels go into two keys aligned by cannon order: slots "1@#2@#" with
            // balls "2@@4@@@#3@@@#" mean cannon 1 has levels 2 and 4, and cannon 2 has level 3.
            string cannonslot = string.Empty;
            string balllist = string.Empty;

            List<N5Inven.Cannon> cannonList = N5Inven.Static.GetCannonList();

            foreach (var item in cannonList)
            {
                cannonslot += item.cannonSlot;
                cannonslot += seperator;
            }

            foreach (var cannon in cannonList)
            {
                List<N5Inven.CannonBall> ballList = cannon.GetBallList();
                foreach (var item in ballList)
                {
                    balllist += item.level;
                    balllist += seperatorSub;
                }
                balllist += seperator;
            }

            SetString("_HAVE_CANNON", cannonslot);
            SetString("_HAVE_CANNON_BALL", balllist);
        }
    }

    /// <summary>
    /// Restores everything SaveGameRecent wrote, applying each value only when its key exists. A
    /// missing unit key adds the default units instead. A non-numeric stored value makes int.Parse
    /// throw, and nothing here catches it.
    /// </summary>
    public void LoadGameRecent()
    {

        //  Init.

        string resultString = GetString("_WAVE_RECENT", "EMPTY");
        if (resultString != "EMPTY")
        {
            N5Inven.Static.waveRecent = int.Parse(resultString);
        }

        resultString = GetString("_CHALLENGE_1", "EMPTY");
        if (resultString != "EMPTY")
        {
            N5Inven.Static.challengeRecent1 = int.Parse(resultString);
        }

        resultString = GetString("_CHALLENGE_2", "EMPTY");
        if (resultString != "EMPTY")
        {
            N5Inven.Static.challengeRecent2 = int.Parse(resultString);
        }

        resultString = GetString("_CHALLENGE_3", "EMPTY");
        if (resultString != "EMPTY")
        {
            N5Inven.Static.challengeRecent3 = int.Parse(resultString);
        }

        resultString = GetString("_CHALLENGE_4", "EMPTY");
        if (resultString != "EMPTY")
        {
            N5Inven.Static.challengeRecent4 = int.Parse(resultString);
        }

        resultString = GetString("_CHALLENGE_5", "EMPTY");
        if (resultString != "EMPTY")
        {
            N5Inven.Static.challengeRecent5 = int.Parse(resultString);
        }

        /////  유닛 회상.

        resultString = GetString("_HAVE_UNIT", "EMPTY");
        if (resultString != "EMPTY")
        {
            // The trailing separator leaves an empty final piece. The length check below skips it,
            // and it also skips any one-character id.
            string[] unitIds = Regex.Split(resultString, seperator);

            List<N5Inven.Unit> unitList = N5Inven.Static.GetUnitList();
            unitList.Clear();

            foreach (var item in unitIds)
            {
                if (item.Length > 1)
                {
                    int unitId = int.Parse(item);

                    unitList.Add(new N5Inven.Unit(unitId));
                }
            }
        }
        else
        {
            //  세이브 없음.
            N5Inven.Static.AddUnitDefault();
        }

        /////  유닛 회상.

        resultString = GetString("_HAVE_UNIT_RESERVE", "EMPTY");
        if (resultString != "EMPTY")
        {
            string[] unitIds = Regex.Split(resultString, seperator);

            List<N5Inven.Unit> unitList = N5Inven.Static.GetUnitListReserve();
            unitList.Clear();

            foreach (var item in unitIds)
            {
                if (item.Length > 1)
                {
                    int unitId = int.Parse(item);

                    unitList.Add(new N5Inven.Unit(unitId));
                }
            }
        }

        /////  유닛 강화 회상.

        {
            string holdTagNameKey = "_HAVE_UNIT_LEVEL_ID";
            string holdTagNameValue = "_HAVE_UNIT_LEVEL_CURRENT";

            string holdTagValueKey = GetString(holdTagNameKey, string.Empty);
            string holdTagValueValue = GetString(holdTagNameValue, string.Empty);

            Dictionary<int, int> unitUpgraded = N5Inven.Static.GetUnitLevelDictionary();

            // Stored levels replace the dictionary only when both keys are non-empty and split
            // into the same number of pieces; otherwise the current levels stay. For example,
            // "1001@#1002@#" and "3@#5@#" both give three pieces, and the empty last pair is
            // skipped.
            if (!string.IsNullOrEmpty(holdTagValueKey) && !string.IsNullOrEmpty(holdTagValueValue))
            {
                string[] keySplit = Regex.Split(holdTagValueKey, seperator);
                string[] valueSplit = Regex.Split(holdTagValueValue, seperator);

                if (keySplit.Length > 0 && keySplit.Length == valueSplit.Length)
                {
                    unitUpgraded.Clear();

                    for (int i = 0; i < keySplit.Length; i++)
                    {
                        if (!string.IsNullOrEmpty(keySplit[i]) && !string.IsNullOrEmpty(valueSplit[i]))
                        {
                            int key = int.Parse(keySplit[i]);
                            int value = int.Parse(valueSplit[i]);

                            unitUpgraded.Add(key, value);
                        }
                    }
                }
            }
        }

        //  제외 유닛.

        {
            string holdTagName = "_EXCLUDE_FROM_WAR";
            string holdTagValue = GetString(holdTagName, string.Empty);

            if (!string.IsNullOrEmpty(holdTagValue))
            {
                List<int> excludeUnitId = N5Inven.Static.GetUnitIdListExclude();
                string[] split = Regex.Split(holdTagValue, seperator);

                if (split.Length > 0)
                {
                    excludeUnitId.Clear();

                    for (int i = 0; i < split.Length; i++)
                    {
                        if (!string.IsNullOrEmpty(split[i]))
                        {
                            int value = int.Parse(split[i]);

                            // A repeated id is kept only once.
                            if (!excludeUnitId.Contains(value))
                            {
                                excludeUnitId.Add(value);
                            }
                        }
                    }
                }
            }
        }

        ////  대포알 강화.

        {
            string cannonSlot = GetString("_HAVE_CANNON", string.Empty);
            string ballList = GetString("_HAVE_CANNON_BALL", string.Empty);

            List<N5Inven.Cannon> cannonList = N5Inven.Static.GetCannonList();

            // Cannons are rebuilt only when both keys are non-empty. ballSplit[i] is read for each
            // slot index, so the ball string needs at least as many pieces as the slot string.
            if (!string.IsNullOrEmpty(cannonSlot) && !string.IsNullOrEmpty(ballList))
            {
                cannonList.Clear();

                //  최상위.
                var slotSplit = Regex.Split(cannonSlot, seperator);
                var ballSplit = Regex.Split(ballList, seperator);

                for (int i = 0; i < slotSplit.Length; i++)      //  슬롯.
                {
                    if (!string.IsNullOrEmpty(slotSplit[i]))
                    {
                        N5Inven.Cannon cannon = new N5Inven.Cannon(int.Parse(slotSplit[i]));

                        List<N5Inven.CannonBall> childBallList = cannon.GetBallList();

                        var levelSplit = Regex.Split(ballSplit[i], seperatorSub);
                        for (int k = 0; k < levelSplit.Length; k++)     //  하위.
                        {
                            if (!string.IsNullOrEmpty(levelSplit[k]))
                            {
                                N5Inven.CannonBall ball = new N5Inven.CannonBall(int.Parse(levelSplit[k]));
                                childBallList.Add(ball);
                            }
                        }

                        // A cannon is added even when its ball list came back empty, as it was saved.
                        cannonList.Add(cannon);

                    }
                }
            }
        }

        // Runs after every list is restored, so it sees the complete loaded state.
        N5Inven.Static.RecalculateKnightInven();
    }

    public void SaveADDisplayTime()
    {
        lastAdDisplay = DateTime.Now;
        // Stored in plain PlayerPrefs rather than through SetString, as the invariant culture's
        // DateTime text.
        PlayerPrefs.SetString("_LAST_AD_PLAY_TIME", lastAdDisplay.ToString(System.Globalization.CultureInfo.InvariantCulture));
    }

    public void LoadAdDisplayTime()
    {
        // A missing key parses DateTime.MinValue, so the countdown reads as already elapsed.
        this.lastAdDisplay = DateTime.Parse(PlayerPrefs.GetString("_LAST_AD_PLAY_TIME", DateTime.MinValue.ToString(System.Globalization.CultureInfo.InvariantCulture)), System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Returns the time left before the next ad as minutes and two-digit seconds, or null once the
    /// interval has passed. For example, an interval of 300 with 125.4 seconds elapsed gives 174.6,
    /// which is cut to 174 and shown as "2:54".
    /// </summary>
    public string GetRemainAdDisplayTime()
    {
        string result = null;

        double elapsed = (DateTime.Now - lastAdDisplay).TotalSeconds;
        double remainTime = N5Config.Static.adDisplayInterval - elapsed;
        if (remainTime > 0)
        {
            int intTime = (int)remainTime;
            result = string.Format("{0:D1}:{1:D2}", intTime / 60, intTime % 60);
        }

        return result;
    }


    /// <summary>
    /// Every value goes into EncryptedPlayerPrefs under the key plus "_ecoded".
    /// </summary>
    public static void SetString(string key, string value)
    {
        EncryptedPlayerPrefs.SetString(key + "_ecoded", value);
    }

    /// <summary>
    /// When the encrypted read yields the default, the plain key is read instead. A stored
    /// encrypted value that equals the default also takes that path.
    /// </summary>
    public static string GetString(string key, string defaultValue)
    {
        string value = EncryptedPlayerPrefs.GetString(key + "_ecoded", defaultValue);

        //  이전 버전의 코드로 지정된 decoded read가 없으면, 평문을 읽습니다.
        if (value == defaultValue)
        { return PlayerPrefs.GetString(key, defaultValue); }

        return value;
    }
}
