/*
 * Runs the knight buy, gacha reveal, special-knight reveal and upgrade-result screens of the
 * knight manager. ON_CLICK_KNIGHT_BUY checks affordability through N5Inven, then
 * AddKnightInKnightManager updates the active and reserve counts and PayInKnightManager deducts
 * gold or gem; special knights then get the reveal panel filled by CoroutineGetSpecialKnight.
 * Confirm handlers hide the shared rootGC panel and unregister their own close callback from
 * N5SceneManager, and the gacha confirm can reopen the manage list, where
 * CoroutineSetRecentGCKnightSlot scrolls to the knight stored in kinghtGetRecentID.
 * CoroutineUpgradeDone reveals before and after stats label by label and registers its close
 * callback only at the end. The methods share dicKnightHaveID, dicKnightHaveIDReserve,
 * listKnightHaveID, knightPowerOnManage and knightNumberOnManage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

public partial class N5GameMaster : LsState<N5GameMaster.GameState> {
    /// <summary>
    /// Removes itself from the close handlers, hides rootGC and every gacha animation child, and
    /// restores BGM_1. Only when a knight id above zero was recorded does it reopen the manage list
    /// and start the coroutine that scrolls to that knight's slot.
    /// </summary>
    public void ON_CLICK_KNIGHT_GC_CONFIRM() {
        N5SceneManager.Static.UnregisterClose(ON_CLICK_KNIGHT_GC_CONFIRM);

        rootGC.SetActive(false);
        animGCStart.gameObject.SetActive(false);
        animGCEnd.gameObject.SetActive(false);
        animGetSpecial.gameObject.SetActive(false);

        LsEventListener.Broadcast("EVENT_PLAY_SOUND_BGM", SOUND_BGM.BGM_1);

        if (kinghtGetRecentID > 0) {
            ON_CLICK_KNIGHT_CONFIRM();
            ON_CLICK_KNIGHT_MANAGE();

            // The string overload of StartCoroutine passes the id as the coroutine's single
            // argument.
            StartCoroutine("CoroutineSetRecentGCKnightSlot", kinghtGetRecentID);
        }
    }

    /// <summary>
    /// Waits until the knight list has finished arranging, then scrolls the manage list to the
    /// given knight and plays its highlight effects. protectESC stays true from the first line
    /// until the scroll finishes and is reset further down.
    /// </summary>
    private IEnumerator CoroutineSetRecentGCKnightSlot(int knightID) {
        N5SceneManager.Static.protectESC = true;

        float timeStart = Time.realtimeSinceStartup;

        // Makes SetIncreaseKnightPrev run at most once, even though the wait loop below runs once
        // per frame.
        bool foundKnightItem = false;

        // let's see arrange is complete or not
        while (onArrangeKnightItem) {
            // The item may be missing when the wait begins, so the key search is retried every
            // frame until it is found or arranging ends.
            if (!foundKnightItem) {
                foreach (int itemKnightID in dicListItemKnight.Keys) {
                    if (itemKnightID == knightID) {
                        dicListItemKnight[itemKnightID].SetIncreaseKnightPrev();
                        foundKnightItem = true;
                        break;
                    }
                }
            }
            yield return null;
        }


        // slot tracing
        int index = -1;
        N5UIListItemKnight listItemKnight = null;
        // The scroll offset below comes from the knight's position in the dictionary's key order,
        // not from any layout value.
        List<int> list = new List<int>(dicListItemKnight.Keys);
        for (int i = 0; i < list.Count; i++) {
            if (knightID == list[i]) {
                index = i;
                listItemKnight = dicListItemKnight[list[index]];
                break;
            }
        }

        if (index >= 0) {
            Vector3 pos = scrollRectKnightManage.content.anchoredPosition;
            float rate = 108.0f;
            // Each row counts as 108 units, shifted back one row and 400 units. For example, index
            // 10 gives 108 * 9 - 400 = 572. Index 0 gives -508, which the clamp raises to 0, so
            // the top rows leave the list unscrolled.
            float positionY = rate * (index - 1) - 400;
            positionY = Mathf.Clamp(positionY, 0, float.MaxValue);

            timeStart = Time.realtimeSinceStartup;
            // Each frame moves 25% of the remaining distance for 0.5 s of real time, so timeScale
            // does not affect it. At 60 fps that is about 30 steps, leaving 0.75^30, roughly 0.02%
            // of the gap. Only y changes, and x and z keep the content's starting values.
            while (Time.realtimeSinceStartup - timeStart < 0.5f) {
                pos.y = Mathf.Lerp(pos.y, positionY, 0.25f);
                scrollRectKnightManage.content.anchoredPosition = pos;
                yield return null;
            }

            if (listItemKnight) {
                listItemKnight.EffectIncreaseKnight();
            }

            // A skill type below 1 marks a knight without a first skill, and such knights get a
            // "+1" digit popup on their icon.
            if (N5Data.Static.GetSkillType(knightID) < 1) {
                AddDigitEffectNormal(listItemKnight.knightIcon.transform, 1, "+");
            }
        }

        // ESC protection is released before the upgrade tip coroutine starts, so the tip does not
        // block it.
        N5SceneManager.Static.protectESC = false;

        // if knight upgrade tip display, dislay that one.
        if (tipKnightUpgrade.activeSelf) {
            // The tip coroutine reads dicListItemKnight[knightID] every frame, so it is only
            // started for ids present in that dictionary.
            if (dicListItemKnight.ContainsKey(knightID)) {
                StartCoroutine("CoroutineTipKnightUpgrade", knightID);
            }
        }
    }

    /// <summary>
    /// Swaps the upgrade tip for a second tip that follows the knight's list item every frame. The
    /// loop stops on any key or when knightObject is deactivated, and the key check comes before
    /// the position update.
    /// </summary>
    private IEnumerator CoroutineTipKnightUpgrade(int knightID) {
        tipKnightUpgrade.SetActive(false);
        tipKnightUpgrade1.SetActive(true);

        while (knightObject.activeSelf) {
            if (Input.anyKey) {
                break;
            }

            tipKnightUpgrade1.transform.position = dicListItemKnight[knightID].transform.position;

            yield return null;
        }

        tipKnightUpgrade1.SetActive(false);
    }

    /// <summary>
    /// If the knight cannot be bought, the manage screen is confirmed away and a store opens, and
    /// nothing is added or paid on that path. Otherwise the knight is added before the price is
    /// deducted. Special knights also record their id, show the reveal panel and send an analytics
    /// event.
    /// </summary>
    public void ON_CLICK_KNIGHT_BUY(int knightID) {
        tipKnightManageRemove.SetActive(false);

        if (false == N5Inven.Static.CanBuy(knightID)) {
            ON_CLICK_KNIGHT_CONFIRM();

            // A price type of 0 opens the gold store, and any other value opens the gem store.
            if (N5Data.Static.GetPriceTypeGoldFromKnightTable(knightID) == 0) {
                ON_CLICK_STORE_GOLD();
            } else {
                ON_CLICK_STORE_GEM();
            }

            // Sets needGobackStore before returning.
            needGobackStore = true;

            return;
        }

        AddKnightInKnightManager(knightID);
        PayInKnightManager(knightID);

        if (N5Data.Static.IsTypeFromKnightTable("sp", knightID)) {
            // The id is also written again inside CoroutineGetSpecialKnight.
            kinghtGetRecentID = knightID;
            StartCoroutine("CoroutineGetSpecialKnight", knightID);

            Analytics.CustomEvent("buy_special_knight", new Dictionary<string, object>() {
                { "knight_id", knightID }
            });
        }
    }

    /// <summary>
    /// Closes the special-knight reveal and goes back to the manage list through the same
    /// confirm-then-manage calls that the gacha confirm uses.
    /// </summary>
    public void ON_CLICK_KNIGHT_GET_SPECIAL_CONFIRM() {
        rootGC.SetActive(false);
        animGetSpecial.gameObject.SetActive(false);
        animUpgradeDone.gameObject.SetActive(false);
        N5SceneManager.Static.UnregisterClose(ON_CLICK_KNIGHT_GET_SPECIAL_CONFIRM);

        ON_CLICK_KNIGHT_CONFIRM();
        ON_CLICK_KNIGHT_MANAGE();
    }

    /// <summary>
    /// Closes the upgrade result, restores BGM_1 and refreshes dialogUpgrade, which stays active so
    /// it can show the new level.
    /// </summary>
    public void ON_CLICK_KNIGHT_UPGRADE_DONE_CONFIRM() {
        rootGC.SetActive(false);
        animGetSpecial.gameObject.SetActive(false);
        animUpgradeDone.gameObject.SetActive(false);

        N5SceneManager.Static.UnregisterClose(ON_CLICK_KNIGHT_UPGRADE_DONE_CONFIRM);

        LsEventListener.Broadcast("EVENT_PLAY_SOUND_BGM", SOUND_BGM.BGM_1);

        dialogUpgrade.RefreshUI();
    }

    /// <summary>
    /// Resets all four animation roots so that only animGetSpecial is visible, stops the BGM and
    /// fills the reveal labels. Its only yield is at the very end, so all the setup runs inside the
    /// StartCoroutine call.
    /// </summary>
    private IEnumerator CoroutineGetSpecialKnight(int knightId) {
        animGCStart.gameObject.SetActive(false);
        animGCEnd.gameObject.SetActive(false);
        animGetSpecial.gameObject.SetActive(false);
        animUpgradeDone.gameObject.SetActive(false);

        LsEventListener.Broadcast("EVENT_STOP_SOUND_BGM", SOUND_BGM.BGM_1);

        rootGC.SetActive(true);
        animGetSpecial.gameObject.SetActive(true);

        // The sprite path is "Sprites/knight/" plus the table's icon name. Resources.Load returns
        // null when no such asset exists, which leaves the image without a sprite.
        Sprite img = Resources.Load<Sprite>("Sprites/knight/" + N5Data.Static.GetIconFromKnightTable(knightId));
        imageGetSpecialKnightIcon.sprite = img;

        kinghtGetRecentID = knightId;

        N5SceneManager.Static.RegisterClose(ON_CLICK_KNIGHT_GET_SPECIAL_CONFIRM);

        int textTable = N5Data.Static.GetNameFromKnightTable(knightId);
        textGetSpecialName.text = N5Data.Static.GetString(textTable);

        int attackPower = N5Data.Static.GetPowerFromKnightTable(knightId);
        textGetSpecialAttack.text = attackPower.ToString();

        // Unity's bool conversion is false for an unassigned or destroyed label, so optional
        // labels are skipped. Skill values are read at level 0.
        if (textGetSpecialDesc) {
            textTable = N5Data.Static.GetSkillDescFromKnightTable(knightId);
            textGetSpecialDesc.text = N5Data.Static.GetString(textTable, N5Data.Static.GetSkillValue1(knightId, 0), N5Data.Static.GetSkillValue2(knightId, 0));
        }

        if (textGetSpecialDesc2) {
            // The second description is filled and shown only when the knight has a second skill
            // type above 0, and is hidden otherwise.
            if (N5Data.Static.GetSkillType_2(knightId) > 0) {
                textTable = N5Data.Static.GetSkillDescFromKnightTable2(knightId);
                textGetSpecialDesc2.text = N5Data.Static.GetString(textTable, N5Data.Static.GetSkillValue1_2(knightId, 0), N5Data.Static.GetSkillValue2_2(knightId, 0));

                textGetSpecialDesc2.enabled = true;
            } else {
                textGetSpecialDesc2.enabled = false;
            }
        }

        LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.GACHA_SUCCESS);

        yield return null;
    }

    /// <summary>
    /// Expects the upgrade to be applied already, so the current level counts as "after" and one
    /// less as "before". For example, level 3 loads star3 and star2 and shows power at levels 2 and
    /// 3. A star image is disabled when its sprite asset is missing.
    /// </summary>
    private IEnumerator CoroutineUpgradeDone(int knightId) {
        animGCStart.gameObject.SetActive(false);
        animGCEnd.gameObject.SetActive(false);
        animGetSpecial.gameObject.SetActive(false);
        animUpgradeDone.gameObject.SetActive(false);

        int levelAfter = N5Inven.Static.GetKnightLevel(knightId);
        int levelBefore = levelAfter - 1;
        LsEventListener.Broadcast("EVENT_STOP_SOUND_BGM", SOUND_BGM.BGM_1);

        rootGC.SetActive(true);
        animUpgradeDone.gameObject.SetActive(true);

        Sprite img = Resources.Load<Sprite>("Sprites/knight/" + N5Data.Static.GetIconFromKnightTable(knightId));
        imageUpgradeDoneIcon.sprite = img;

        img = Resources.Load<Sprite>("Sprites/star/star" + levelAfter.ToString());
        imageStarAfter.enabled = (img != null);
        imageStarAfter.sprite = img;

        img = Resources.Load<Sprite>("Sprites/star/star" + levelBefore.ToString());
        imageStarBefore.enabled = (img != null);
        imageStarBefore.sprite = img;

        kinghtGetRecentID = knightId;

        textUpgradeDoneAttackPrev.text = N5Data.Static.GetPowerFromKnightTable(knightId, levelBefore).ToString();
        textUpgradeDoneAttack.text = N5Data.Static.GetPowerFromKnightTable(knightId, levelAfter).ToString();

        int textTable;
        // A description pair is written only when its skill type is above 0. Otherwise the old
        // text stays in the label but the label is disabled, and the later animation branches test
        // that enabled flag.
        bool show = N5Data.Static.GetSkillType(knightId) > 0;
        if (show) {
            textTable = N5Data.Static.GetSkillDescFromKnightTable(knightId);
            textUpgradeDoneDescPrev.text = N5Data.Static.GetString(textTable, N5Data.Static.GetSkillValue1(knightId, levelBefore), N5Data.Static.GetSkillValue2(knightId, levelBefore));
            textUpgradeDoneDesc.text = N5Data.Static.GetString(textTable, N5Data.Static.GetSkillValue1(knightId, levelAfter), N5Data.Static.GetSkillValue2(knightId, levelAfter));
        }
        textUpgradeDoneDescPrev.enabled = show;
        textUpgradeDoneDesc.enabled = show;

        show = N5Data.Static.GetSkillType_2(knightId) > 0;
        if (show) {
            textTable = N5Data.Static.GetSkillDescFromKnightTable2(knightId);
            textUpgradeDoneDesc2Prev.text = N5Data.Static.GetString(textTable, N5Data.Static.GetSkillValue1_2(knightId, levelBefore), N5Data.Static.GetSkillValue2_2(knightId, levelBefore));
            textUpgradeDoneDesc2.text = N5Data.Static.GetString(textTable, N5Data.Static.GetSkillValue1_2(knightId, levelAfter), N5Data.Static.GetSkillValue2_2(knightId, levelAfter));
        }
        // The arrow between the second-skill labels follows the same flag as those labels.
        imageSecondArrow.enabled = show;
        textUpgradeDoneDesc2Prev.enabled = show;
        textUpgradeDoneDesc2.enabled = show;

        LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.GACHA_SUCCESS);

        // enabled false for button close before effect is done
        buttonCloseUpgradeDone.interactable = false;

        // The two waits add up to 1.25 s of unscaled time before the first label pops.
        yield return StartCoroutine(N5Application.Static.WaitforSecondUnscaled(1.0f));

        yield return StartCoroutine(N5Application.Static.WaitforSecondUnscaled(0.25f));

        // series for label effect - title
        TweenScale scale = TweenScale.Begin(textUpgradeDoneTitle.gameObject, 0.25f, Vector3.one);
        // The title starts at twice its size and bounces down to normal over 0.25 s. The other
        // labels start at 1.15x.
        scale.from = Vector3.one * 2.0f;
        scale.method = UITweener.Method.BounceIn;
        LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.GACHA_COUNT);

        // The title is enabled only after its tween has been set up, so it first appears at the
        // enlarged scale.
        textUpgradeDoneTitle.enabled = true;

        yield return StartCoroutine(N5Application.Static.WaitforSecondUnscaled(0.25f));

        // series for label effect - attack prev
        scale = TweenScale.Begin(textUpgradeDoneAttackPrev.gameObject, 0.25f, Vector3.one);
        scale.from = Vector3.one * 1.15f;
        scale.method = UITweener.Method.BounceIn;
        LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.GACHA_COUNT);

        yield return StartCoroutine(N5Application.Static.WaitforSecondUnscaled(0.25f));

        // series for label effect - attack
        scale = TweenScale.Begin(textUpgradeDoneAttack.gameObject, 0.25f, Vector3.one);
        scale.from = Vector3.one * 1.15f;
        scale.method = UITweener.Method.BounceIn;
        LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.GACHA_COUNT);

        // Branches that run only for enabled labels make the sequence length vary with the skills
        // shown.
        if (textUpgradeDoneDescPrev.enabled) {
            yield return StartCoroutine(N5Application.Static.WaitforSecondUnscaled(0.25f));

            // series for label effect - desc prev
            scale = TweenScale.Begin(textUpgradeDoneDescPrev.gameObject, 0.25f, Vector3.one);
            scale.from = Vector3.one * 1.15f;
            scale.method = UITweener.Method.BounceIn;
            LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.GACHA_COUNT);

            yield return StartCoroutine(N5Application.Static.WaitforSecondUnscaled(0.25f));

            // series for label effect - desc
            scale = TweenScale.Begin(textUpgradeDoneDesc.gameObject, 0.25f, Vector3.one);
            scale.from = Vector3.one * 1.15f;
            scale.method = UITweener.Method.BounceIn;
            LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.GACHA_COUNT);
        }

        if (textUpgradeDoneDesc2Prev.enabled) {
            yield return StartCoroutine(N5Application.Static.WaitforSecondUnscaled(0.25f));

            // series for label effect - desc2 prev
            scale = TweenScale.Begin(textUpgradeDoneDesc2Prev.gameObject, 0.25f, Vector3.one);
            scale.from = Vector3.one * 1.15f;
            scale.method = UITweener.Method.BounceIn;
            LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.GACHA_COUNT);

            yield return StartCoroutine(N5Application.Static.WaitforSecondUnscaled(0.25f));

            // series for label effect - desc2
            scale = TweenScale.Begin(textUpgradeDoneDesc2.gameObject, 0.25f, Vector3.one);
            scale.from = Vector3.one * 1.15f;
            scale.method = UITweener.Method.BounceIn;
            LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.GACHA_COUNT);
        }

        // The close button appears 2.0 s in with no skill rows, 2.5 s with one pair and 3.0 s with
        // both. For example, with both pairs: 1.25 title, 1.5 and 1.75 attack, 2.0 and 2.25 first
        // skill, 2.5 and 2.75 second skill, then 3.0.
        yield return StartCoroutine(N5Application.Static.WaitforSecondUnscaled(0.25f));

        // The close handler is registered only now, at the same point where the close button
        // becomes interactable again.
        N5SceneManager.Static.RegisterClose(ON_CLICK_KNIGHT_UPGRADE_DONE_CONFIRM);

        // button close
        scale = TweenScale.Begin(buttonCloseUpgradeDone.gameObject, 0.25f, Vector3.one);
        scale.from = Vector3.one * 1.15f;
        scale.method = UITweener.Method.BounceIn;
        LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.GACHA_COUNT);

        buttonCloseUpgradeDone.interactable = true;
    }

    /// <summary>
    /// For special knights this keeps the have count in step, saves, and returns early, so the
    /// colour and delete-button refresh at the end is skipped. Normal knights are handled only when
    /// they have a list item. A first copy is added to inventory as a reserve unit, later copies as
    /// active units, and in both cases the have count ends one higher than before.
    /// </summary>
    private void AddKnightInKnightManager(int knightID) {
        bool special = N5Data.Static.IsTypeFromKnightTable("sp", knightID);

        // The cap on the manage total depends on the princess level.
        int maxKnightLevelForKnightManage = N5Data.Static.GetMaxKnightLevelTable(N5Inven.Static.princessLevel);

        if (special) {
            if (false == listKnightHaveID.Contains(knightID)) {
                listKnightHaveID.Add(knightID);
            }

            // Both dictionaries get the key together, and later code indexes both for any key
            // found in either.
            if (false == dicKnightHaveID.ContainsKey(knightID)) {
                dicKnightHaveID.Add(knightID, 0);
                dicKnightHaveIDReserve.Add(knightID, 0);
            }

            dicKnightHaveID[knightID]++;

            N5Inven.Static.AddUnitDirect(knightID);

            N5Application.Static.SaveGameRecent();
            N5Application.Static.Save();

            return;
        } else {
            if (dicListItemKnight.ContainsKey(knightID)) {
                int numHave = 0;
                if (dicKnightHaveID.ContainsKey(knightID)) {
                    numHave = dicKnightHaveID[knightID];

                    N5Inven.Static.AddUnitDirect(knightID);
                } else {
                    dicKnightHaveID.Add(knightID, 0);
                    dicKnightHaveIDReserve.Add(knightID, 0);

                    N5Inven.Static.AddUnitReserveDirect(knightID);
                }

                N5Application.Static.SaveGameRecent();
                N5Application.Static.Save();

                numHave++;

                dicKnightHaveID[knightID] = numHave;

                // checking if current knight total num is over max num at this moment
                if (GetTotalInKnightManager() > maxKnightLevelForKnightManage) {
                    listKnightHaveID.Sort((int leftId, int rightId) => {
                        bool leftSpecial = N5Data.Static.IsTypeFromKnightTable("sp", leftId);
                        bool rightSpecial = N5Data.Static.IsTypeFromKnightTable("sp", rightId);

                        if (leftSpecial != rightSpecial) {
                            if (rightSpecial)
                                return -1;

                            return 1;
                        }

                        if (N5Data.Static.GetPowerFromKnightTable(leftId) == N5Data.Static.GetPowerFromKnightTable(rightId)) {
                            return 0;
                        }

                        if (N5Data.Static.GetPowerFromKnightTable(leftId) < N5Data.Static.GetPowerFromKnightTable(rightId)) {
                            return -1;
                        }

                        return 1;
                    });

                    for (int i = 0; i < listKnightHaveID.Count; i++) {
                        int knightId = listKnightHaveID[i];
                        if (dicKnightHaveID.ContainsKey(knightId)) {
                            if (dicKnightHaveID[knightId] > 0) {
                                knightPowerOnManage -= N5Data.Static.GetPowerFromKnightTable(knightId);
                                dicKnightHaveIDReserve[knightId]++;
                                dicKnightHaveID[knightId]--;
                                break;
                            }
                        }
                    }
                }

                if (false == listKnightHaveID.Contains(knightID)) {
                    listKnightHaveID.Add(knightID);
                }

                dicListItemKnight[knightID].SetHave(dicKnightHaveID[knightID], dicKnightHaveIDReserve[knightID]);
                dicListItemKnight[knightID].EffectKnightIconScale();

                // Refreshes every list item, because the overflow step above may have moved a copy
                // of a different knight into reserve.
                foreach (int key in dicListItemKnight.Keys) {
                    if (dicKnightHaveID.ContainsKey(key) || dicKnightHaveIDReserve.ContainsKey(key)) {
                        dicListItemKnight[key].SetHave(dicKnightHaveID[key], dicKnightHaveIDReserve[key]);
                    }
                }

                // The counter and power labels are updated after any overflow deduction, then both
                // pop to 1.35x.
                knightNumberOnManage += 1;
                knightPowerOnManage += N5Data.Static.GetPowerFromKnightTable(knightID);

                textKnightPower.text = knightPowerOnManage.ToString();
                textKnightNumber.text = knightNumberOnManage.ToString();

                PlayEffectTextScaleByNGUITween(Vector3.one, textKnightPower, 1.35f, 0.0f);
                PlayEffectTextScaleByNGUITween(Vector3.one, textKnightNumber, 1.35f, 0.0f);

                if (dicListItemKnight[knightID].textHave) {
                    PlayEffectTextScaleByNGUITween(Vector3.one, dicListItemKnight[knightID].textHave, 1.35f, 0.0f);
                }
            }
        }

        int totalManageNum = GetTotalInKnightManager();
        // The counts turn red when over the cap and stay warm off-white otherwise. Deleting is
        // possible only while over the cap in the NORMAL display.
        textKnightNumberTotal.color = totalManageNum <= maxKnightLevelForKnightManage ? new Color(1, 0.973f, 0.824f) : Color.red;
        textKnightNumber.color = totalManageNum <= maxKnightLevelForKnightManage ? new Color(1, 0.973f, 0.824f) : Color.red;

        buttonKnightManageDelete.interactable = (totalManageNum > maxKnightLevelForKnightManage && knightDisplay == KnightDisplay.NORMAL);
    }

    /// <summary>
    /// Charges only for knights that have a list item. Gold is used once the princess level reaches
    /// the table's required level, otherwise gem. For example, with a required level of 5, level 5
    /// pays gold and level 4 pays gem. This check is separate from the price type that
    /// ON_CLICK_KNIGHT_BUY uses to choose a store. The gem labels also pop from
    /// originalLocalScaleGold.
    /// </summary>
    private void PayInKnightManager(int knightID) {
        if (dicListItemKnight.ContainsKey(knightID)) {
            if (!(N5Inven.Static.princessLevel < N5Data.Static.GetReqLevelFromKnightTable2(knightID))) {
                N5Inven.Static.haveGold -= N5Data.Static.GetPriceGoldFromKnightTable(knightID);

                SetDigitWithScaling(N5Inven.Static.haveGold, textHaveGoldInGame);
                PlayEffectTextScaleByNGUITween(originalLocalScaleGold, textHaveGoldInGame, 1.25f, 0.0f);
                SetDigitWithScaling(N5Inven.Static.haveGold, textKnightManageGoldHave);
                PlayEffectTextScaleByNGUITween(originalLocalScaleGold, textKnightManageGoldHave, 1.25f, 0.0f);

                AddDigitEffectNormal(textKnightManageGoldHave.transform, N5Data.Static.GetPriceGoldFromKnightTable(knightID), "-");
            } else {
                N5Inven.Static.haveGem -= N5Data.Static.GetPriceGemFromKnightTable(knightID);

                SetDigitWithScaling(N5Inven.Static.haveGem, textHaveGemInGame);
                PlayEffectTextScaleByNGUITween(originalLocalScaleGold, textHaveGemInGame, 1.25f, 0.0f);
                SetDigitWithScaling(N5Inven.Static.haveGem, textKnightManageGemHave);
                PlayEffectTextScaleByNGUITween(originalLocalScaleGold, textKnightManageGemHave, 1.25f, 0.0f);

                AddDigitEffectNormal(textKnightManageGemHave.transform, N5Data.Static.GetPriceGemFromKnightTable(knightID), "-");
            }
        }
    }

    public void ON_CLICK_KNIGHT_UPGRADE(int knightID) {
        // The dialog is activated before Initialize is called on it.
        dialogUpgrade.gameObject.SetActive(true);

        dialogUpgrade.Initialize(knightID);
    }

    public void ON_CLICK_KNIGHT_DELETE(int knightID) {
        SellInKnightManager(knightID);
    }

    /// <summary>
    /// Hides the remove tip and increments its display counter in the save data. It does nothing
    /// more when no knight is held, and otherwise sells the id chosen by GetKnightIdForSell.
    /// </summary>
    public void ON_CLICK_KNIGHT_DELETE() {
        tipKnightManageRemove.SetActive(false);

        N5Application.Static.saveData.tipKnightManageDisplay++;

        N5Data.Static.GetMaxKnightLevelTable(N5Inven.Static.princessLevel);

        if (listKnightHaveID.Count < 1)
            return;

        SellInKnightManager(GetKnightIdForSell());
    }

    /// <summary>
    /// Opens the detail panel with skill text for the knight's current level. The panel sits at y 0
    /// when a second skill exists and at -75 when there is only one. Base power is shown at level
    /// 0, and the "+delta" for the current level is hidden unless the delta is above 0.
    /// </summary>
    public void ON_CLICK_KNIGHT_SPECIAL_DETAIL(int knightId) {
        knightSpecialDetail.SetActive(true);

        int level = N5Inven.Static.GetKnightLevel(knightId);
        string value1 = N5Data.Static.GetStringWithSkillValue1(knightId, level);
        string value2 = N5Data.Static.GetStringWithSkillValue2(knightId, level);
        textKnightSpecialDetail.text = N5Data.Static.GetString(N5Data.Static.GetSkillDescFromKnightTable(knightId), value1, value2);

        textKnightSpecialDetail2.enabled = (N5Data.Static.GetSkillType_2(knightId) > 0);
        if (textKnightSpecialDetail2.enabled) {
            value1 = N5Data.Static.GetStringWithSkillValue1_2(knightId, level);
            value2 = N5Data.Static.GetStringWithSkillValue2_2(knightId, level);
            textKnightSpecialDetail2.text = N5Data.Static.GetString(N5Data.Static.GetSkillDescFromKnightTable2(knightId), value1, value2);

            Vector2 pos = transformKnightSpecialDetail.anchoredPosition;
            pos.y = 0f;
            transformKnightSpecialDetail.anchoredPosition = pos;
        } else {
            Vector2 pos = transformKnightSpecialDetail.anchoredPosition;
            pos.y = -75f;
            transformKnightSpecialDetail.anchoredPosition = pos;
        }

        textKnightSpecialDetailName.text = N5Data.Static.GetString(N5Data.Static.GetNameFromKnightTable(knightId));

        Sprite img = Resources.Load<Sprite>("Sprites/knight/" + N5Data.Static.GetIconFromKnightTable(knightId));
        imageKnightSpecialDetail.sprite = img;

        level = N5Inven.Static.GetKnightLevel(knightId);
        img = Resources.Load<Sprite>("Sprites/star/star" + level.ToString());
        imageKnightSpecialDetailLevel.enabled = (img != null);
        imageKnightSpecialDetailLevel.sprite = img;

        int deltaPower = N5Data.Static.GetDeltaPowerFromKnightTable(knightId, level);
        textKnightSpecialDetailPower.text = N5Data.Static.GetPowerFromKnightTable(knightId, 0).ToString();
        textKnightSpecialDetailPowerUp.text = "+" + deltaPower.ToString();
        imageKnightSpecialDetailPowerup.enabled = (deltaPower > 0);
        textKnightSpecialDetailPowerUp.enabled = (deltaPower > 0);

        N5SceneManager.Static.RegisterClose(ON_CLICK_KNIGHT_SPECIAL_DETAIL_CLOSE);

        List<int> listExclude = N5Inven.Static.GetUnitIdListExclude();

        // Old listeners are cleared first, so reopening the panel for another knight does not
        // leave handlers for earlier ids.
        toggleJoinWar.onValueChanged.RemoveAllListeners();
        // Toggling adds knightId to the list captured from GetUnitIdListExclude or removes it from
        // that list, then takes power again from N5Inven.GetAttackPower.
        toggleJoinWar.onValueChanged.AddListener((bool value) => {
            if (value) {
                if (listExclude.Contains(knightId)) {
                    listExclude.Remove(knightId);
                }
            } else {
                if (false == listExclude.Contains(knightId)) {
                    listExclude.Add(knightId);
                }
            }

            knightPowerOnManage = N5Inven.Static.GetAttackPower();
            textKnightPower.text = knightPowerOnManage.ToString();
        });

        // This is set after the listener is attached, so a value change here also runs the
        // listener. The toggle is shown only for ids in listKnightHaveID.
        toggleJoinWar.isOn = !(listExclude.Contains(knightId));
        toggleJoinWar.gameObject.SetActive(listKnightHaveID.Contains(knightId));
    }

    /// <summary>
    /// Closes the detail panel and removes the close handler that the open call registered.
    /// </summary>
    public void ON_CLICK_KNIGHT_SPECIAL_DETAIL_CLOSE() {
        knightSpecialDetail.SetActive(false);
        N5SceneManager.Static.UnregisterClose(ON_CLICK_KNIGHT_SPECIAL_DETAIL_CLOSE);
    }
}
