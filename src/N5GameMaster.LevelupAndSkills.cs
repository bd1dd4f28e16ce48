/*
 * Runs the timed presentation around princess level-ups, gem and gold gains, boss and wave alerts,
 * and keeps the skill and knight-management buttons in step with game state. CoroutineLevelup
 * freezes Time.timeScale, reveals old and new stats in real-time steps, and runs
 * CoroutineLevelupUnlockKnight alongside by name. It then restores the time scale and calls
 * LevelupMainUI, which rewrites the HUD and moves reserve units into the active roster.
 * CoroutineCheckSkillButton polls one button per frame through the CanSpell*EnableButton
 * predicates, while the Spell* methods recheck the stricter CanSpell* versions, which add the gem
 * cost, before casting. Shared flags tie these together: onMessage (set by each message
 * coroutine), canSkillMeteoPerWave and canSkillSpearPerWave (cleared by a cast), and the
 * listAddGold queue drained by CoroutineAddGoldEffect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class N5GameMaster : LsState<N5GameMaster.GameState> {

    // AddDigitEffectNormal - 디지트 이펙트에 좀더 쉽게 접근하기 위한 확장.
    private void AddDigitEffectNormal(Transform inParent, int addAmount, Vector3 offset, string insert = "+") {
        // Both the start and end points of the tween are shifted, so the whole floating path moves
        // by offset while its travel is unchanged; if the created effect has no TweenPosition, the
        // offset is dropped and the effect plays where the other overload placed it.
        TweenPosition tomove = AddDigitEffectNormal(inParent, addAmount, insert).GetComponent<TweenPosition>();
        if (tomove) {
            tomove.from += offset;
            tomove.to += offset;
        }
    }

    // CoruotineEffectAddGem - 젬 획득 이펙트.
    private IEnumerator CoruotineEffectAddGem(int inAmount) {
        // The 0.25 s delay is measured with realtimeSinceStartup, so it still ends while
        // Time.timeScale is 0, for example during the level-up pause.
        float startTime = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup - startTime < 0.25f) yield return null;
        
        // Each of the four gem counters pulses only when the screen root that holds it is active;
        // hidden screens get no tween.
        if (startRoot.activeSelf) {
            PlayEffectTextScaleByNGUITween(Vector3.one, textHaveGem, 1.5f, 0.0f);
        }
        if (gameRoot.activeSelf) {
            PlayEffectTextScaleByNGUITween(Vector3.one, textHaveGemInGame, 1.5f, 0.0f);
        }
        if (storeGemRoot.activeSelf) {
            PlayEffectTextScaleByNGUITween(Vector3.one, textStoreGemHaveGem, 1.5f, 0.0f);
        }
        if (storeGoldRoot.activeSelf) {
            PlayEffectTextScaleByNGUITween(Vector3.one, textStoreGoldHaveGem, 1.5f, 0.0f);
        }
        
        // A floating "+inAmount" label is spawned over each visible gem counter, in the same
        // active-root checks as the pulses above.
        if (storeGemRoot.activeSelf) AddDigitEffectNormal(textStoreGemHaveGem.transform, inAmount, "+");
        if (storeGoldRoot.activeSelf) AddDigitEffectNormal(textStoreGoldHaveGem.transform, inAmount, "+");
        if (startRoot.activeSelf) AddDigitEffectNormal(textHaveGem.transform, inAmount, "+");
        if (gameRoot.activeSelf) AddDigitEffectNormal(textHaveGemInGame.transform, inAmount, "+");
        
        
        // Only the two store gem texts are written here; the start-screen and in-game gem texts
        // are not set in this method.
        SetDigitWithScaling(N5Inven.Static.haveGem, textStoreGemHaveGem);
        SetDigitWithScaling(N5Inven.Static.haveGem, textStoreGoldHaveGem);

        EVENT_REFRESH_UI(); 
    }

    // CoroutineEffectAddGold - 골드 획득 이펙트.
    private IEnumerator CoroutineEffectAddGold(int inAmount) {
        // Same real-time 0.25 s delay as the gem effect, so it also completes under a zero time
        // scale.
        float startTime = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup - startTime < 0.25f) yield return null;
        
        if (storeGemRoot.activeSelf) PlayEffectTextScaleByNGUITween(Vector3.one, textStoreGemHaveGold, 1.35f, 0.0f);
        if (storeGoldRoot.activeSelf) PlayEffectTextScaleByNGUITween(Vector3.one, textStoreGoldHaveGold, 1.35f, 0.0f);
        
        if (storeGemRoot.activeSelf) AddDigitEffectNormal(textStoreGemHaveGold.transform, inAmount, "+");
        if (storeGoldRoot.activeSelf) AddDigitEffectNormal(textStoreGoldHaveGold.transform, inAmount, "+");
        
        // Both gem and gold counters on both store screens are rewritten, even though only gold
        // was added.
        SetDigitWithScaling(N5Inven.Static.haveGem, textStoreGemHaveGem);
        SetDigitWithScaling(N5Inven.Static.haveGem, textStoreGoldHaveGem);
        SetDigitWithScaling(N5Inven.Static.haveGold, textStoreGemHaveGold);
        SetDigitWithScaling(N5Inven.Static.haveGold, textStoreGoldHaveGold);
        
        EVENT_REFRESH_UI();
    }

    // CoroutineAdWatchButton
    private IEnumerator CoroutineAdWatchButton() {
        // Both buttons stay disabled until the first availability check one second later, and both
        // reward labels show the free-product gem count with a "+" prefix.
        buttonWatchAd.interactable = false;
        buttonSkill3.interactable = false;
        textWatchAdReward.text = "+" + N5Config.Static.storeGemNumberProductFree.ToString();
        textWatchAdRewardInGame.text = "+" + N5Config.Static.storeGemNumberProductFree.ToString();
        // The loop has no exit, so it runs until the coroutine is stopped or its object is
        // disabled.
        while (true) {
            // WaitForSeconds runs on scaled time, so this polling stops while Time.timeScale is 0.
            yield return new WaitForSeconds(1.0f);
            bool isEnable = LsAdHelper.Static.IsThereAds();
            // buttonSkill3 is also written by the heal check in CoroutineCheckSkillButton, so
            // whichever routine runs last decides its state.
            buttonWatchAd.interactable = isEnable;
            buttonSkill3.interactable = isEnable;
        }
    }

    // CoroutineAddGoldEffect
    private IEnumerator CoroutineAddGoldEffect() {
        // 값 초기화
        float timeAccum = 0.0f;

        // 무한 루프
        while (true) {
            // 0.5 초 지났고, 대기중인 항목이 있다면 출력.
            if (timeAccum > 0.5f && listAddGold.Count > 0) {
                // 초기화
                timeAccum = 0.0f;
                
                // 해당 항목의 참조를 얻음.
                N5UIDigitEffect.AddGoldData aData = listAddGold[0];
                // Entries leave the queue in order, at most one per 0.5 s; three queued gains show
                // at roughly 0.5, 1.0 and 1.5 s. Time.deltaTime is 0 when the game is paused, so
                // the queue also waits then.
                listAddGold.Remove(aData);

                // 획득
                GameObject goRolling = LsObjectPool.Static.Take("DIGIT_EFFECT_YELLOW");
                // Pooled objects are activated here because the pool hands them back as they were
                // returned.
                goRolling.SetActive(true);
                // Passing false keeps the effect's local position and scale relative to textGold
                // rather than keeping its previous world placement.
                goRolling.transform.SetParent(textGold.transform, false);

                // 수식어 추가
                N5UIDigitEffect uiDigit = goRolling.GetComponent<N5UIDigitEffect>();
                // The number is formatted first, and the "+" is inserted afterwards at index 0 so
                // it precedes whatever text the formatter produced.
                SetDigitWithScaling(aData.goldAmount, uiDigit.textDigit);
                uiDigit.textDigit.text = uiDigit.textDigit.text.Insert(0, "+");

                // 시작한다.
                uiDigit.StartEffect(aData.isBig);
            }

            // 타임 계산
            timeAccum += Time.deltaTime;

            // 대기
            yield return null;
        }
    }

    // CoroutineLevelupUnlockKnight
    private IEnumerator CoroutineLevelupUnlockKnight(int levelCurrent) {
        // 현재 처리할 리스트 - 해금시킬 용사 목록.
        List<int> listUnlock = N5Data.Static.GetUnlockKnightList(levelCurrent);

        // The unlock panel is hidden for one frame before the first knight, so the panel is not
        // shown during setup.
        rootLevelupUnlock.SetActive(false);
        yield return null;

        // 처리한다.
        foreach (int knightID in listUnlock) {
            // For each knight the panel is switched off, shrunk to 0.1 scale, left off for one
            // frame, then switched on again, so components on it go through a fresh disable/enable
            // cycle per knight.
            rootLevelupUnlock.SetActive(false);

            rootLevelupUnlock.transform.localScale = Vector3.one * 0.1f;
            yield return null;
            rootLevelupUnlock.SetActive(true);
            // Resources.Load returns null when nothing exists at "Sprites/knight/" plus the icon
            // name, and that null is then assigned to both images.
            Sprite spr = Resources.Load<Sprite>("Sprites/knight/" + N5Data.Static.GetIconFromKnightTable(knightID));
            // The silhouette image and the knight image take the same sprite.
            imageLevelupUnlockBlack.sprite = spr;
            imageLevelupUnlockKnight.sprite = spr;

            // Each knight holds for one second of real time, since this runs while Time.timeScale
            // is 0. An empty list only hides the panel.
            float timeStart = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup - timeStart < 1.0f) yield return null;
        }

        // CoroutineLevelup stops this routine by name about seven seconds after starting it, so a
        // long unlock list can be cut off mid-sequence.
        yield return null;
    }

    // CoroutineLevelup - 레벨업
    private IEnumerator CoroutineLevelup() {
        // The current time scale is saved so it can be restored after the pause below.
        timeScaleOldLevelup = Time.timeScale;

        // 혹시모르니 안정장치
        if (N5Inven.Static.princessLevel < 1 + 1) {
            // The level is raised to at least 2 so that levelOld is never below 1; a princess at
            // level 1 is stored as 2 and shown as going from 1 to 2.
            N5Inven.Static.princessLevel = 1 + 1;
        }
        
        // 레벨
        int levelOld = N5Inven.Static.princessLevel - 1;
        // The panel shows levelOld first and is switched to levelNext after the pause.
        int levelNext = N5Inven.Static.princessLevel;
        textLevelupNext.text = "" + levelOld;

        // 벨류 현재
        int powerSkill1 = N5Data.Static.GetPowerFromLevelTable_Skill1(levelOld);
        // Skill powers at the old level are compared with the next level's values below to decide
        // which arrow stages play.
        int powerSkill2 = N5Data.Static.GetPowerFromLevelTable_Skill2(levelOld);

        // 벨류 넥스트
        int powerSkill1Next = N5Data.Static.GetPowerFromLevelTable_Skill1(levelNext);
        int powerSkill2Next = N5Data.Static.GetPowerFromLevelTable_Skill2(levelNext);

        // 초기화
        textLevelupValueSkill1.text = "" + powerSkill1;
        textLevelupValueSkill2.text = "" + powerSkill2;
        textLevelupValueSkill1Next.text = "" + powerSkill1Next;
        textLevelupValueSkill2Next.text = "" + powerSkill2Next;

        // Arrows start hidden and are revealed one by one through TweenScaleLevelupArrow; all four
        // description texts are switched on here, before their stages.
        textLevelupValueSkill1Next.gameObject.SetActive(true);
        textLevelupValueSkill2Next.gameObject.SetActive(true);
        imageLevelupValueSkill1Arrow.gameObject.SetActive(false);
        imageLevelupValueSkill2Arrow.gameObject.SetActive(false);
        
        textLevelupDesc1.gameObject.SetActive(true);
        textLevelupDesc2.gameObject.SetActive(true);
        textLevelupDesc3.gameObject.SetActive(true);
        textLevelupDesc4.gameObject.SetActive(true);
        
        // Max knights and HP start at the old level's values and are replaced with the next
        // level's values in later stages.
        textLevelupHave.text = "" + N5Inven.Static.GetHaveKnightActive();
        textLevelupHaveMax.text = "" + N5Data.Static.GetMaxKnightLevelTable(levelOld);
        textLevelupHealth.text = "" + N5Data.Static.GetHpFromLevelTable(levelOld);

        // 초기화 완료되면 연다.
        levelupRoot.SetActive(true);
        // This wait uses scaled time and ends because the game is not yet frozen at this point.
        LsEventListener.Broadcast("EVENT_FXGUI_PLAY", N5SkeletonAnimator.EVENT.LEVEL_UP);
        yield return new WaitForSeconds(0.25f);

        // 다음 신규 용사
        StopCoroutine("CoroutineLevelupUnlockKnight");
        // The string forms are paired so that StopCoroutine(string) can stop it later; the string
        // form of StartCoroutine passes levelNext as its single argument.
        StartCoroutine("CoroutineLevelupUnlockKnight", levelNext);

        // 게임을 정지한다.
        Time.timeScale = 0.0f;
        
        // 잠시 후
        float timeStart = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup - timeStart < 0.5f) yield return null;

        // 레벨 변경
        PlayEffectTextScaleByNGUITween(Vector3.one, textLevelupNext, 1.35f, 0.0f);
        // From here on every wait compares realtimeSinceStartup, because WaitForSeconds would
        // never finish while Time.timeScale is 0.
        textLevelupNext.text = "" + levelNext;

        // 잠시 후
        timeStart = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup - timeStart < 0.5f) yield return null;

        // Thunder 효과 Arrow가 보이도록 한다.
        if (powerSkill1Next > powerSkill1) {
            // The Thunder stage runs only when the power rises, for example 10 to 12; equal powers
            // skip both the arrow and its 0.5 s delay.
            textLevelupDesc1.gameObject.SetActive(true);
            PlayEffectTextScaleByNGUITween(Vector3.one, textLevelupDesc1, 1.35f, 0.0f);

            // 잠시 후
            timeStart = Time.realtimeSinceStartup;
            // The timer starts before the arrow tween, so the tween's start falls within the 0.5
            // s.
            TweenScaleLevelupArrow(imageLevelupValueSkill1Arrow.gameObject);
            while (Time.realtimeSinceStartup - timeStart < 0.5f) yield return null;
        }
        
        // Spear 효과 Arrow가 보이도록 한다.
        if (powerSkill2Next > powerSkill2) {
            // The Spear stage has the same rule as Thunder: it is skipped, with no delay, unless
            // the next level's power is higher.
            textLevelupDesc2.gameObject.SetActive(true);
            PlayEffectTextScaleByNGUITween(Vector3.one, textLevelupDesc2, 1.35f, 0.0f);

            // 잠시 후
            timeStart = Time.realtimeSinceStartup;
            TweenScaleLevelupArrow(imageLevelupValueSkill2Arrow.gameObject);
            while (Time.realtimeSinceStartup - timeStart < 0.5f) yield return null;
        }
        
        // Knight Bar(Have/Max)  Arrow가 보이도록 한다.
        timeStart = Time.realtimeSinceStartup;
        textLevelupDesc3.gameObject.SetActive(true);
        PlayEffectTextScaleByNGUITween(Vector3.one, textLevelupDesc3, 1.35f, 0.0f);
        // The max-knight value always changes to the next level's figure and pulses, with no
        // comparison.
        textLevelupHaveMax.text = "" + N5Data.Static.GetMaxKnightLevelTable(levelNext);
        PlayEffectTextScaleByNGUITween(Vector3.one, textLevelupHaveMax, 1.5f, 0.0f);
        while (Time.realtimeSinceStartup - timeStart < 0.5f) yield return null;
        
        // Health 가 보이도록 한다.
        timeStart = Time.realtimeSinceStartup;
        textLevelupDesc4.gameObject.SetActive(true);
        PlayEffectTextScaleByNGUITween(Vector3.one, textLevelupDesc4, 1.35f, 0.0f);
        // HP is always switched to the next level's value and pulsed in this last reveal stage.
        textLevelupHealth.text = "" + N5Data.Static.GetHpFromLevelTable(levelNext);
        PlayEffectTextScaleByNGUITween(Vector3.one, textLevelupHealth, 1.5f, 0.0f);
        while (Time.realtimeSinceStartup - timeStart < 0.5f) yield return null;

        // 잠시 후
        timeStart = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup - timeStart < 5.0f) yield return null;
        
        // After a 5 s real-time hold, the unlock sequence is stopped even if knights remain and
        // its panel is hidden.
        StopCoroutine("CoroutineLevelupUnlockKnight");

        rootLevelupUnlock.SetActive(false);

        // 레벨업 안보이게
        levelupRoot.SetActive(false);

        // 게임을 다시 돌린다.
        Time.timeScale = (timeScaleOldLevelup >= 1.0f) ? timeScaleOldLevelup : 1.0f;
        
        // The time scale was restored just above to the saved value if it was at least 1,
        // otherwise to 1: a saved 2 stays 2, a saved 0 or 0.5 becomes 1. This wait runs on scaled
        // time, so it passes only once the game is moving again.
        yield return new WaitForSeconds(0.5f);

        // 메인UI 레벨업됨.
        LevelupMainUI();
    }

    // LevelupMainUI - 메인 UI 레벨업
    private void LevelupMainUI() {
        // 임시 기억
        Vector3 vOrigin = princessRoot.transform.position;

        // 파티클
        particleLevelup.gameObject.SetActive(true);
        // Clearing before Play restarts the level-up particles from empty instead of adding to
        // leftovers.
        particleLevelup.Clear();
        particleLevelup.Play();

        // 공주가 레벨업.
        playerScript.LevelupEffect();

        // 텍스트 레벨업
        textPrincessLevel.text = "" + N5Inven.Static.princessLevel;
        // The start-screen level label copies the HUD label so both show the same level.
        textPrincessLevelStart.text = textPrincessLevel.text;

        // 용사 맥스치 업데이트
        textHaveMax.text = "" + N5Data.Static.GetMaxKnightLevelTable(N5Inven.Static.princessLevel);
        // The max-knight label uses the new level's table value.
        PlayEffectTextScale(Vector3.one, textHaveMax, 3.5f);

        // 프린세스 HP
        princessHP = N5Data.Static.GetHpFromLevelTable(N5Inven.Static.princessLevel);
        // HP is refilled to the new level's maximum, so current and max labels match and the bar
        // is full.
        textPricessHP.text = "" + princessHP;
        textPricessHPMax.text = "" + princessHP;
        imagePricessHP.fillAmount = 1.0f;
        PlayEffectTextScale(Vector3.one, textPricessHPMax, 3.5f);
        PlayEffectTextScale(Vector3.one, textPricessHP, 3.5f);

        // 프린세스 Thunder 능력치
        SetDigitWithScaling(N5Inven.Static.GetSpellCostThunder(), textSkill1);
        // Thunder shows its spell cost and its power at the new level; Spear below shows only its
        // power.
        SetDigitWithScaling(N5Data.Static.GetPowerFromLevelTable_Skill1(N5Inven.Static.princessLevel), textSkillPower1);
        PlayEffectTextScale(Vector3.one, textSkill1, 3.5f);
        PlayEffectTextScale(Vector3.one, textSkillPower1, 3.5f);
        
        // 프린세스 Spear 능력치
        SetDigitWithScaling(N5Data.Static.GetPowerFromLevelTable_Skill2(N5Inven.Static.princessLevel), textSkillPower2);
        PlayEffectTextScale(Vector3.one, textSkillPower2, 3.5f);

        // 본체의 위치
        LsUtiliTween.RemoveTweenRecursive(princessRoot);
        // Tweens on princessRoot and its children are removed, and the position captured at the
        // start of this method is put back, so no leftover tween moves it.
        princessRoot.transform.position = vOrigin;

        // 보유한거 늘림.
        List<N5Inven.Unit> listHave = N5Inven.Static.GetUnitList();
        List<N5Inven.Unit> listReserve = N5Inven.Static.GetUnitListReserve();
        // allowAmount is the new roster limit minus the current unit count; with a limit of 6 and
        // 4 units, 2 units are moved. A zero or negative result moves none.
        int allowAmount = N5Data.Static.GetMaxKnightLevelTable(N5Inven.Static.princessLevel) - listHave.Count;
        if (allowAmount > 0) {
            for (int i = 0; i < allowAmount; i++) {
                if (listReserve.Count > 0) {
                    // Units are taken from the end of the reserve list and added by tableID; once
                    // the reserve runs out, the remaining iterations do nothing.
                    N5Inven.Unit newUnit = listReserve[listReserve.Count - 1];
                    N5Inven.Static.AddUnitDirect(newUnit.tableID);
                    listReserve.Remove(newUnit);
                }
            }
        }
        
        EVENT_REFRESH_UI();
    }

    // CoroutineBossAlert
    IEnumerator CoroutineBossAlert(string imagePath) {
        // onMessage stays true for the whole alert, including the camera zoom-back.
        onMessage = true;
        bossAlertRoot.SetActive(true);
        Sprite spr = Resources.Load<Sprite>(imagePath);
        imageBossAlert.sprite = spr;
        // SetNativeSize resizes the image to the pixel size of the loaded sprite.
        imageBossAlert.SetNativeSize();

        // 인게임 중이면 화면을 보여준다.
        if (GetState() == GameState.ON_GAME) {
            // In game, the camera jumps to zoom 195, holds for 2 s of scaled time, then zooms out
            // by 200 per second until it passes the original value and snaps back to it; from 195
            // to an original 300 this takes about 0.5 s.
            float zoomOriginal = 0.0f;
            OrbitCamera ocam = Camera.main.GetComponent<OrbitCamera>();
            if (ocam) {
                zoomOriginal = ocam.GetZoom();
                ocam.SetZoom(195.0f);
            }
            // This wait uses scaled time, so the alert stays up for as long as the game is paused.
            yield return new WaitForSeconds(2.0f);

            while (true) {
                float zoomNow = ocam.GetZoom();
                ocam.SetZoom(zoomNow + Time.deltaTime * 200.0f);

                if (ocam.GetZoom() > zoomOriginal) break;

                yield return null;
            }
            
            ocam.SetZoom(zoomOriginal);
        
        } else yield return new WaitForSeconds(3.0f);                

        // 메토 소개.
        GameSaveData sd = N5Application.Static.saveData;
        // While the display count is below the configured limit, the Metho guide is shown. The
        // player is granted gems equal to the Metho cost, the counter is raised and the save is
        // written.
        if (sd.guideUseMethoDisplay < N5Config.Static.displayMethoUseGuideCount) {
            // 1회로 체크한다.
            rootGuideSkillMetho.SetActive(true);
            // The button is enabled directly; CanSpellMethoEnableButton also returns true while
            // the guide root is active, so the polling loop keeps it on.
            buttonSkill1.interactable = true;

            sd.guideUseMethoDisplay++;
            N5Inven.Static.haveGem += N5Config.Static.spellCostGemMetho;
            N5Application.Static.Save();
            EVENT_REFRESH_UI();
        }
        
        // Only the alert root is hidden; the Metho guide, if shown, stays up.
        bossAlertRoot.SetActive(false);
        onMessage = false;        
    }

    // CoroutineMsg - 메세지.
    private IEnumerator CoroutineMsg(UnityEngine.UI.Image imageMsg, float inDuration) {
        onMessage = true;

        // The message is shown one frame after onMessage is set.
        yield return null;
        imageMsg.gameObject.SetActive(true);
        // Every Graphic in the message, children included, keeps its colour but has alpha set to
        // 0.
        UnityEngine.UI.Graphic[] pack = imageMsg.gameObject.GetComponentsInChildren<UnityEngine.UI.Graphic>();
        foreach (UnityEngine.UI.Graphic element in pack) {
            element.color = new Color(element.color.r, element.color.g, element.color.b, 0.0f);
        }

        // in tween
        Hashtable hash = LsUtiliTween.AddHash_scale(null, originalLocalScaleAlert * 0.1f);
        hash = LsUtiliTween.AddHash_time(hash, 0.5f);
        hash = LsUtiliTween.AddHash_easetype(hash, iTween.EaseType.easeOutElastic);
        iTween.ScaleFrom(imageMsg.gameObject, hash);
        
        // 유지 시간
        yield return new WaitForSeconds(inDuration);

        // 사라진다.
        Hashtable hashFadeOut = LsUtiliTween.AddHash_alpha(null, 0.0f);
        hashFadeOut = LsUtiliTween.AddHash_time(hashFadeOut, 0.1f);
        hashFadeOut = LsUtiliTween.AddHash_looptype(hashFadeOut, iTween.LoopType.none);
        // Fades to alpha 0 over 0.1 s, and the next wait matches that length before cleanup.
        iTween.FadeTo(imageMsg.gameObject, hashFadeOut);
        yield return new WaitForSeconds(0.1f);

        // Tweens are removed before deactivation so none carry over to the next time this image is
        // shown.
        LsUtiliTween.RemoveTweenRecursive(imageMsg.gameObject);

        imageMsg.gameObject.SetActive(false);
        onMessage = false;
    }

    // CoroutineAlert - 소환 메세지.
    private IEnumerator CoroutineAlert(float inDuration) {
        onMessage = true;
        imageWarningMobApproach.gameObject.SetActive(true);
        // Every UITweener on the warning image is rewound and replayed, so a repeated alert starts
        // its animation from the beginning.
        UITweener[] packTween = imageWarningMobApproach.gameObject.GetComponents<UITweener>();
        foreach (UITweener element in packTween) {
            element.ResetToBeginning();
            element.PlayForward();
        }

        // 유지 시간.
        float timeAccum = 0.0f;
        // The alert lasts up to 100 s of scaled time or until forceBreakAlert is set; paused time
        // adds nothing because Time.deltaTime is 0 then.
        while (timeAccum <= 100.0f) {
            if (forceBreakAlert) break;

            timeAccum += Time.deltaTime;

            yield return null;
        }

        // 사라진다.
        forceBreakAlert = false;
        // forceBreakAlert was cleared just above so the next alert is not ended at once.
        imageWarningMobApproach.gameObject.SetActive(false);
        onMessage = false;
    }

    // CanSpellMethoEnableButton - 버튼 인터렉션을 위한 스펠 캔 고려사항.
    private bool CanSpellMethoEnableButton() {
        // && binds tighter than ||, so the result is all four conditions together, or an active
        // Metho guide on its own. No gem check is made here.
        return enemyForce.IsThereAnyMonster() &&
            N5Application.Static.CanUseMetho() &&
            canSkillMeteoPerWave &&
            spellManager.CanSpell(N5Spell.Type.METHO) || rootGuideSkillMetho.activeSelf
            ;
    }

    // CanSpellSpearTrapEnableButton - 버튼 인터렉션을 위한 스펠 캔 고려사항.
    private bool CanSpellSpearTrapEnableButton() {
        // 공격 위치를 구한다.
        Vector3 attackPosition = objectSpearMark.transform.position;

        // 공격 타일
        int tileX = (int)Mathf.Floor((playerScript.transform.position.x - enemyForce.leftTop.position.x) / N5EnemyForce.constTileWidth);
        // tileX is the floor of (player x minus grid left) over the tile width; with the player at
        // 13, the grid left at 1 and width 4, it gives 3. As above, an active Spear guide alone
        // makes the result true.
        return enemyForce.IsThereAnyMonsterOnSpearTrap(tileX) &&            
            canSkillSpearPerWave &&
            N5Application.Static.CanUseSpear() &&
            playerScript.GetState() == N5UnitPlayer.PlayerState.IDLE &&
            spellManager.CanSpell(N5Spell.Type.SPEAR_TRAP) || rootGuideSkillSpear.activeSelf
            ;
    }

    // CanSpellMetho - 토르의 망치 시전 가능 체크
    private bool CanSpellMetho() {
        // !(have < cost) means have >= cost, so holding exactly the cost, for example 5 of 5, is
        // enough.
        return CanSpellMethoEnableButton() &&
            !(N5Inven.Static.haveGem < N5Config.Static.spellCostGemMetho);
    }

    // CanSpellSpearTrap - 메두사의 창 연출 가능 체크
    private bool CanSpellSpearTrap() {
        // Same rule as Metho: the button check plus haveGem at least spellCostGemSpearTrap.
        return CanSpellSpearTrapEnableButton() &&
            !(N5Inven.Static.haveGem < N5Config.Static.spellCostGemSpearTrap);
    }

    // KnightManage 가능 여부.
    private bool CanManageKnight() {
        // All six conditions must hold, including that the game state is ON_GAME and no spell is
        // in progress.
        return playerScript.GetState() == N5UnitPlayer.PlayerState.IDLE &&
            !(gameMode == GameMode.CHALLENGE) &&
            N5Application.Static.CanUseManageKnight() &&
            !tipObject.activeSelf &&
            m_State == GameState.ON_GAME &&
            !spellManager.OnSpell();
    }

    // CanSpellHeal - 시전 가능
    private bool CanSpellHeal() {
        // Cost scales with missing HP; at max 100, HP 70 and a cost of 2 per point, 60 gold is
        // needed. At full HP, amount is 0, but the second condition then fails.
        int amount = N5Data.Static.GetHpFromLevelTable(N5Inven.Static.princessLevel) - princessHP;
        return  N5Inven.Static.haveGold >= N5Inven.Static.GetSpellCostHeal() * amount &&
            princessHP < N5Data.Static.GetHpFromLevelTable(N5Inven.Static.princessLevel) &&
            spellManager.CanSpell(N5Spell.Type.HEAL);
    }

    // CheckSkillButton - 매 프레임 나누어 스킬 버튼을 체크한다.
    private IEnumerator CoroutineCheckSkillButton() {
        // save 데이터 참조
        GameSaveData sd = N5Application.Static.saveData;
        
        // 무한!
        while (true) {
            // 업데이트 플래그를 초기화한다.
            needUpdateSkillButton = false;

            // thunder - 토르의 망치.
            bool canSpellThunder = CanSpellMethoEnableButton();
            // The block runs only when the result differs from the button's state, so FX
            // broadcasts and tweens fire once per change, not every pass.
            if (buttonSkill1.interactable != canSpellThunder) {
                // 변경한다.
                buttonSkill1.interactable = canSpellThunder;

                // FX 갱신.
                if (canSpellThunder) LsEventListener.Broadcast("EVENT_FXGUI_PLAY", N5SkeletonAnimator.EVENT.ENABLE_BUTTON_THUNDER);
                else LsEventListener.Broadcast("EVENT_FXGUI_STOP", N5SkeletonAnimator.EVENT.ENABLE_BUTTON_THUNDER);

                // 연출
                TweenEnableButton(buttonSkill1.gameObject, canSpellThunder);

                // 가능한 경우 표시 1
                if (CanSpellMetho()) {
                    // The Thunder tip shows while its display count is under the limit and it is
                    // not already up.
                    if (sd.tipSkillDisplay1 < N5Config.Static.displaySkillTipCount1 && !tipSkill1.activeSelf) {
                        tipSkill1.SetActive(true);
                        N5Application.Static.Save();
                    }
                }
                // 표시 1 제거.
                else if (tipSkill1.activeSelf) {
                    tipSkill1.SetActive(false);
                }
            }
            
            // Each check is followed by a one-frame yield, so one full pass over the four buttons
            // takes five frames.
            yield return null;

            // 한 프레임 대기.

            // spear - 메두사의 창
            bool canSpellSpear = CanSpellSpearTrapEnableButton();
            // The Spear check uses the same change-only update as Thunder.
            if (buttonSkill2.interactable != canSpellSpear) {
                // 업데이트
                buttonSkill2.interactable = canSpellSpear;

                // FX 갱신.
                if (canSpellSpear) LsEventListener.Broadcast("EVENT_FXGUI_PLAY", N5SkeletonAnimator.EVENT.ENABLE_BUTTON_SPEAR_TRAP);
                else LsEventListener.Broadcast("EVENT_FXGUI_STOP", N5SkeletonAnimator.EVENT.ENABLE_BUTTON_SPEAR_TRAP);

                // 연출
                TweenEnableButton(buttonSkill2.gameObject, canSpellSpear);

                // 위치 게이지 조절.
                if (canSpellSpear && !objectSpearMark.activeSelf) {
                    // The mark is snapped to the player's tile: x = grid left + tileX × width + 2;
                    // with grid left 1, width 4 and tileX 3, it lands at 15. This happens only
                    // when the mark was hidden.
                    objectSpearMark.SetActive(true);
                    Vector3 gaugePos = objectSpearMark.transform.position;
                    int tileX = (int)Mathf.Floor((playerScript.transform.position.x - enemyForce.leftTop.position.x) / N5EnemyForce.constTileWidth);
                    gaugePos.x = enemyForce.leftTop.position.x + tileX * N5EnemyForce.constTileWidth + 2.0f;
                    objectSpearMark.transform.position = gaugePos;
                    LsEventListener.Broadcast("EVENT_RECENT_SPEAR_POSITION_X", tileX);
                }

                // 가능한 경우 표시 2, 전개 조건
                if (CanSpellSpearTrap()) {
                    // The Spear tip counts its displays in save data and saves each time it
                    // appears.
                    if (sd.tipSkillDisplay2 < N5Config.Static.displaySkillTipCount2 && !tipSkill2.activeSelf) {
                        tipSkill2.SetActive(true);
                        sd.tipSkillDisplay2++;
                        N5Application.Static.Save();
                    }
                }
                // 표시 2 제거.
                else {
                    // 창스킬 표시 중이었다면,
                    if (tipSkill2.activeSelf) {
                        // When Spear becomes unavailable, both the tip and the position mark are
                        // hidden.
                        tipSkill2.SetActive(false);
                    }
                    
                    // 위치 게이지 제거.
                    if (objectSpearMark.activeSelf) objectSpearMark.SetActive(false);
                }
            }
            
            yield return null;

            // heal - 부활
            bool canSpellHeal = CanSpellHeal();
            // The Heal check uses CanSpellHeal directly, so the gold cost is already part of the
            // button state.
            if (buttonSkill3.interactable != canSpellHeal) {
                // 업데이트
                buttonSkill3.interactable = canSpellHeal;

                // FX 갱신.
                if (canSpellHeal) LsEventListener.Broadcast("EVENT_FXGUI_PLAY", N5SkeletonAnimator.EVENT.ENABLE_BUTTON_HEAL);
                else LsEventListener.Broadcast("EVENT_FXGUI_STOP", N5SkeletonAnimator.EVENT.ENABLE_BUTTON_HEAL);

                // 연출
                TweenEnableButton(buttonSkill3.gameObject, canSpellHeal);

                // 가능한 경우 표시 3
                if (canSpellHeal) {
                    // The Heal tip shows only while its display count in save data is under the
                    // limit.
                    if (sd.tipSkillDisplay3 < N5Config.Static.displaySkillTipCount3 && !tipSkill3.activeSelf) {
                        tipSkill3.SetActive(true);
                        sd.tipSkillDisplay3++;
                        N5Application.Static.Save();
                    }
                }
                // 표시 3 제거.
                else if (tipSkill3.activeSelf) {
                    tipSkill3.SetActive(false);
                }
            }

            yield return null;

            // km - 기사 관리
            bool canManageKnight = CanManageKnight();
            // The knight-management button follows the same change-only update, with no FX
            // broadcast.
            if (buttonKnightManage.interactable != canManageKnight) {
                buttonKnightManage.interactable = canManageKnight;
                TweenEnableButton(buttonKnightManage.gameObject, canManageKnight);

                // tip 표시 - 가능 여부에 따라 표시
                if (canManageKnight) {

                    int haveKnight = N5Inven.Static.GetHaveKnightActive(); // 현재 용사 보유수.
                    int limit = N5Data.Static.GetMaxKnightLevelTable(N5Inven.Static.princessLevel);
                    // The pick-knights tip appears when active knights exceed the current level's
                    // limit.
                    if (haveKnight > limit && !tipKnightManage.activeSelf) {
                        tipKnightManage.SetActive(true); // 용사를 뽑아라.
                    }

                    // 관리 메세지 시전이 중지 상태이고, 창 사용 안내를 마친 경우
                    if (!tipKnightManage.activeSelf && !knightObject.activeSelf && !rootGuideSkillSpear.activeSelf &&
                        sd.guideUseSpearDisplay >= N5Config.Static.displaySpearUseGuideCount) {
                        // 진화 안내
                        bool needGuideKnightUpgrade = sd.guideKnightUpgrade < N5Config.Static.displayKnightUpgradeGuideCount;
                        // The upgrade guide takes priority; the cannon guide below is tried only
                        // when the upgrade tip is not showing.
                        bool canKnightUpgrade = GetKnightLevelZeroForTutorial() > 0;
                                
                        // 튜토리얼 용사 강화 메세지 - 업그레이드 한 적 없는 경우이면서, 강화할 수 있는 용사가 있는 경우.
                        if (needGuideKnightUpgrade && canKnightUpgrade && !tipKnightUpgrade.activeSelf) {
                            sd.guideKnightUpgrade++;
                            tipKnightUpgrade.SetActive(true); // 강화 버튼을 가리키는 튜토리얼.
                            N5Application.Static.Save();
                        }

                        // 좀 이쁘도록, 매지션 강화를 띄우지 않는 경우 - 대포 표출 시도.
                        if (!tipKnightUpgrade.activeSelf &&
                            sd.guideKnightManageCannon < N5Config.Static.displayCannonGuideCount &&
                            N5Inven.Static.princessLevel >= N5Config.Static.cannonActiveLevel &&
                            !rootGuideCannonManage.activeSelf) {
                            sd.guideKnightManageCannon++;
                            rootGuideCannonManage.SetActive(true); // 버튼을 누르면
                        
                            N5Application.Static.Save();
                            // Choosing the cannon guide also switches knightDisplay so the manage
                            // screen opens on cannons.
                            knightDisplay = KnightDisplay.CANNON; // 전개할 용사 타입 변경
                        }
                    }
                }
            }

            yield return null;

            enemyForce.GetState();
            playerScript.GetState();

            yield return null;
        }
    }

    // CoroutineKnaightManageButton
    private IEnumerator CoroutineKnaightManageButton() {
        while (true) {
            // For waves up to 5 the indicator is not updated; the loop only waits one scaled
            // second.
            if (currentWave <= 5) {
                yield return new WaitForSeconds(1.0f);
            }
            else {
                // 스테이지 percent 0 ~ 200 (실시간)
                int stageNow = currentStage;
                int powerBattle = N5Inven.Static.GetAttackPower();
                // percent is how far the stage exceeds attack power, clamped at 0; stage 30
                // against power 20 gives 150 − 100 = 50.
                int percent = (int)(((float)stageNow / (float)powerBattle) * 100.0f) - 100;
                if (percent < 0) percent = 0;

                // N5Config.Static.percentKnightManageImage0 ~ * 100 % 영역에서 백분율로 색이 바뀐다. ( 250 ~ )
                float colorRatio = (float)percent / (float)(N5Config.Static.percentKnightManageImage2 - N5Config.Static.percentKnightManageImage0);
                colorRatio = Mathf.Clamp01(colorRatio);
                Color targetColor = Color.white;
                targetColor.g = 1.0f - colorRatio;
                targetColor.b = 1.0f - colorRatio;

                // Image 변경
                GameObject lastSelect = null;
                GameObject offObject = null;
                GameObject offObject2 = null;
                // Below the first threshold image 0 is used, below the second image 1, otherwise
                // image 2; the other two are switched off.
                if (percent < N5Config.Static.percentKnightManageImage0) {
                    lastSelect = imageKnightManage0.gameObject;
                    offObject = imageKnightManage1.gameObject;
                    offObject2 = imageKnightManage2.gameObject;
                }
                else if (percent < N5Config.Static.percentKnightManageImage1) {
                    lastSelect = imageKnightManage1.gameObject;
                    offObject = imageKnightManage0.gameObject;
                    offObject2 = imageKnightManage2.gameObject;
                }
                else {
                    lastSelect = imageKnightManage2.gameObject;
                    offObject = imageKnightManage0.gameObject;
                    offObject2 = imageKnightManage1.gameObject;
                }

                #region UI표시제한
                //선택
                if (lastSelect && !lastSelect.activeSelf) {
                    lastSelect.SetActive(true);
                    TweenColor tweenColor = lastSelect.GetComponent<TweenColor>();
                    if (tweenColor) {
                        tweenColor.to = targetColor;
                    }
                }

                // 해제
                if (offObject && offObject.activeSelf) {
                    offObject.SetActive(false);
                }

                if (offObject2 && offObject2.activeSelf) {
                    offObject2.SetActive(false);
                }

                #endregion

                // 1초동안.
                yield return new WaitForSeconds(1.0f);
            }
        }
    }

    // TweenEnableButton - 버튼 크기 효과
    private void TweenEnableButton(GameObject inTarget, bool inEnable, float targetScale = 1.025f) {
        // 트위너
        TweenScale scaleControll = inTarget.GetComponent<TweenScale>();
        // Without a TweenScale on the target, nothing changes.
        if (scaleControll) {
            // When enabled, the button ping-pongs up to targetScale every 0.2 s.
            scaleControll.to = Vector3.one * targetScale;
            scaleControll.enabled = inEnable;
            scaleControll.style = UITweener.Style.PingPong;
            scaleControll.duration = 0.2f;
            // Disabling the tween would leave the button at a mid-animation size, so its scale is
            // reset to one.
            if (!inEnable) inTarget.transform.localScale = Vector3.one;
            scaleControll.ResetToBeginning();
        }
    }

    // CoroutineFireballMark - 빛내려 알림
    private IEnumerator CoroutineFireballMark() {
        // 토르의 활성화
        onFireballMark = true;

        // 오브젝트 풀에게 타일을 준다.
        int tileX = (int)Mathf.Floor((playerScript.transform.position.x - enemyForce.leftTop.position.x) / N5EnemyForce.constTileWidth);
        // A small y offset places the marker tiles above the ground tiles.
        Vector3 tilePositionOffset = new Vector3(0.0f, 0.1f, 0.0f);

        // 리스트 초기화
        listFireballMarkTemp.Clear();

        // 10 ~ 0 
        for (int tileZ = N5EnemyForce.constTileNumberDepth; tileZ >= 0; tileZ--) {
            // 오브젝트 풀에게 타일을 준다.
            GameObject tile_activation = LsObjectPool.Static.Take("tile_over");
            // Tiles run from constTileNumberDepth down to 0 inclusive, one every 0.025 s of scaled
            // time, at x = tileX × width + 2 and z = −tileZ × depth + 2 relative to the grid's
            // left-top corner.
            Vector3 pos = new Vector3(tileX * N5EnemyForce.constTileWidth + 2.0f, 0.0f, -(float)tileZ * N5EnemyForce.constTileDepth + 2.0f);
            tile_activation.transform.position = enemyForce.leftTop.position + pos + tilePositionOffset;
            tile_activation.SetActive(true);
            listFireballMarkTemp.Add(tile_activation);

            yield return new WaitForSeconds(0.025f);
        }

        // 기다린다.
        while (onFireballMark) {
            // The markers stay until onFireballMark is set false elsewhere, then all of them go
            // back to the pool.
            yield return null;
        }

        // 제거한다.
        foreach (GameObject go in listFireballMarkTemp) {
            // 되돌리고
            LsObjectPool.Static.Return(go);
        }
    }

    // SpellThunder - 메토시전 (번개 조각)
    private void SpellThunder() {
        // 시전 가능.
        if (CanSpellMetho()) {
            // A cast clears canSkillMeteoPerWave, so the button stays disabled until that flag is
            // set again elsewhere.
            if (spellManager) spellManager.Spell_Thunder();
            EVENT_REFRESH_UI();
            needUpdateSkillButton = true;
            canSkillMeteoPerWave = false;
        }
    }
    
    // SpellSpearTrap - 창 시전 (메두사)
    private void SpellSpearTrap() {
        // Spear deducts its gem cost here, after the cast call, and clears its per-wave flag.
        if (CanSpellSpearTrap()) {
            if (spellManager) spellManager.Spell_SpearTrap();

            // UI업데이트
            N5Inven.Static.haveGem -= N5Config.Static.spellCostGemSpearTrap;
            EVENT_REFRESH_UI();
            canSkillSpearPerWave = false;
            needUpdateSkillButton = true;
        }
    }

    // SpellHeal - 힐 시전 (창조)
    private void SpellHeal() {
        // 시전 가능.
        if (CanSpellHeal()) {
            // Heal has no per-wave flag; it stays available as long as CanSpellHeal holds.
            if (spellManager) spellManager.Spell_Heal();
            EVENT_REFRESH_UI();
            needUpdateSkillButton = true;
        }
    }
}
