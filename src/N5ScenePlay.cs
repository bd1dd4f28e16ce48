/*
 * The play scene S2_Play, which N5SceneManager.Load loads: the game master with its forces and
 * spells, the camera, the field (ground, walls, cannon places, player spawn), the pet and the UI
 * that the code drives. World layout: the enemy field is 6 x 10 tiles of 4 units, x -12..12 and
 * z 0..40 (N5EnemyForce.leftTop at its far left corner), the player stands behind it at z -8, the
 * walls close the left, right and far sides, the ground under it all is what touches hit, and the
 * yard behind the player is where the knights come home.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the play scene in code. Build lays out the pool, camera, field colliders, game master,
/// forces, spells, the places and marks the game master reads, and the pet, then BuildUI makes
/// every UI object the game master holds. Most UI wiring goes through reflection: UI makes one
/// object per named public field of N5GameMaster and stores in that field either the object, its
/// transform or a new component of the field's type. Group then sweeps the fields still null whose
/// names hold a key. Order matters, because later calls reach objects through fields that earlier
/// calls set, and Group fills only what has not been set before it runs.
/// </summary>
public static class N5ScenePlay
{
    public static void Build()
    {
        // The pool starts before the game master, which takes the player from it in its Start.
        N5Scenes.Add<LsObjectPool>("ObjectPool");

        // OrbitCamera circles the centre (0, 0, 15), which lies between the player at z -8 and the
        // far wall at z 40; the long distance and narrow field of view keep the perspective nearly
        // flat.
        Camera camera = N5Scenes.Add<Camera>("Main Camera");
        camera.fieldOfView = 11.6f;
        OrbitCamera orbit = camera.gameObject.AddComponent<OrbitCamera>();
        orbit.center = new Vector3(0f, 0f, 15f);
        orbit._y = 30f;
        orbit._distance = 200f;

        Transform field = new GameObject("Field").transform;
        // A centre at y -3 with height 2 puts the ground's top at y -2; it spans x -20..20 and z
        // -40..50, under both the field and the yard.
        Box("Ground", field, "ground_touch", new Vector3(0f, -3f, 5f), new Vector3(40f, 2f, 90f));
        // Each side wall is 4 wide at x ±14, so it fills -16..-12 or 12..16 and its inner face
        // lies on the field's edge at x ±12; the far wall spans z 40..44, just past the far edge.
        Box("WallLeft", field, "wall", new Vector3(-14f, 2f, 5f), new Vector3(4f, 12f, 90f)).AddComponent<N5CollideWall>();
        Box("WallRight", field, "wall", new Vector3(14f, 2f, 5f), new Vector3(4f, 12f, 90f)).AddComponent<N5CollideWall>();
        Box("WallFar", field, "wall_far", new Vector3(0f, 2f, 42f), new Vector3(32f, 12f, 4f)).AddComponent<N5CollideWall>();
        // The yard behind the player: its top (y 1.05) just touches the knights (y 2, radius 1) that
        // come home past z -12, and N5UnitMyBase counts that touch as grounded.
        Box("Yard", field, "ground_touch", new Vector3(0f, 0.05f, -26f), new Vector3(24f, 2f, 28f));

        GameObject master = new GameObject("GameMaster");
        N5GameMaster gm = master.AddComponent<N5GameMaster>();
        master.AddComponent<N5EnemyForce>().leftTop = Place("LeftTop", field, new Vector3(-12f, 0f, 40f));
        master.AddComponent<N5SpellThunder>().typeSpell = N5Spell.Type.METHO;
        master.AddComponent<N5SpellSpearTrap>().typeSpell = N5Spell.Type.SPEAR_TRAP;
        master.AddComponent<N5SpellHeal>().typeSpell = N5Spell.Type.HEAL;
        master.AddComponent<N5SpellManager>();
        master.GetComponent<N5SpellThunder>().fireMeteor = Host.Asset(() => new GameObject("fireMeteor"));
        master.GetComponent<N5SpellThunder>().fireMeteorSub = Host.Asset(() => new GameObject("fireMeteorSub"));

        gm.transformSpawnPlayer = Place("SpawnPlayer", field, new Vector3(0f, 0f, -8f));
        // The six places are the centres of the six 4-unit tile columns: i = 0 gives x -10 and i =
        // 5 gives x 10, all at z -3, between the player and the field's near edge.
        gm.arrayTransformCannon = new Transform[6];
        for (int i = 0; i < 6; i++)
            gm.arrayTransformCannon[i] = Place("Cannon" + i, field, new Vector3(-10f + 4f * i, 0f, -3f));
        gm.arrayLevelGrahpic = new GameObject[5];
        gm.arrayLevelFoothold = new Texture[5];
        N5LightControl light = N5Scenes.Add<N5LightControl>("Light");
        light.arrayTiles = new MeshRenderer[5];
        // Index i ties a level's graphic, its foothold texture and the light's tile renderer
        // together, so all three arrays hold 5 entries; only level 0 starts active.
        for (int i = 0; i < 5; i++)
        {
            gm.arrayLevelGrahpic[i] = new GameObject("Level" + i);
            gm.arrayLevelGrahpic[i].transform.SetParent(field, false);
            gm.arrayLevelGrahpic[i].SetActive(i == 0);
            light.arrayTiles[i] = gm.arrayLevelGrahpic[i].AddComponent<MeshRenderer>();
            gm.arrayLevelFoothold[i] = new Texture2D(1, 1) { name = "foothold" + i };
        }
        gm.objectSpearMark = Hidden("objectSpearMark", field);

        // The pet's world position is set after it is added, at x -6 to the left of and z -10 just
        // behind the player's spawn; its bolt starts inactive under it.
        N5UnitPetEletric pet = N5Scenes.Add<N5UnitPetEletric>("Pet", field);
        pet.transform.position = new Vector3(-6f, 0f, -10f);
        pet.eletricBolt = N5Scenes.Add<N5UnitEletricBolt>("EletricBolt", pet.transform);
        pet.eletricBolt.gameObject.AddComponent<ParticleSystem>();
        pet.eletricBolt.gameObject.SetActive(false);

        BuildUI(gm);
    }

    private static void BuildUI(N5GameMaster gm)
    {
        GameObject canvas = new GameObject("Canvas");
        gm.canvasRoot = canvas.GetComponent<RectTransform>();
        Transform ui = canvas.transform;

        // Each root is made alone first, and its only made object, [0], becomes the parent of the
        // fields listed next.
        GameObject top = UI(gm, ui, "topRoot")[0];
        UI(gm, top.transform, "textGold", "textHave", "textHaveSlash", "textHaveMax", "imageGoldBG", "textHaveGem", "textHaveGold",
            "textPrincessLevel", "textExpCurrent", "textExpTarget", "imageGaugeExp", "transformGold", "buttonShopGem");
        GameObject bottom = UI(gm, ui, "bottomRoot")[0];
        UI(gm, bottom.transform, "buttonSkill1", "textSkill1", "textSkillPower1", "buttonSkill2", "textSkill2", "textSkillPower2",
            "buttonSkill3", "textSkill3", "textSkillPower3", "buttonKnightManage", "textKnightManagePower", "buttonWatchAd",
            "textWatchAdReward", "imageAdWatchRewardBG", "textAdWatchReward");

        GameObject start = UI(gm, ui, "startRoot")[0];
        UI(gm, start.transform, "buttonContinue", "textBest", "textPrincessLevelStart", "textVersion", "buttonAppLink", "imageAppLink",
            "imageAppLinkKorean", "imageGameLogo", "imageGameLogoChinese", "imageGameLogoKorean", "imageGameLogoJapan");
        gm.buttonContinue.gameObject.AddComponent<N5UiSound>();
        // The title's localized pieces: the start-wave label (Data/string 10011) in the language's
        // font, and the start button's label sprite per language.
        Text labelStartWave = N5Scenes.Add<Text>("textStartWaveLabel", start.transform);
        labelStartWave.gameObject.AddComponent<N5UITextFromTable>().tableId = 10011;
        labelStartWave.gameObject.AddComponent<N5UISetFont>();
        SystemLanguage[] labelLanguages = { SystemLanguage.Korean, SystemLanguage.English, SystemLanguage.Japanese, SystemLanguage.Chinese };
        // One sprite per language, named after the language, for example continue_Korean for
        // SystemLanguage.Korean.
        N5UISpriteLocalize labelContinue = N5Scenes.Add<Image>("imageContinueLabel", gm.buttonContinue.transform).gameObject.AddComponent<N5UISpriteLocalize>();
        labelContinue.listSprite = new System.Collections.Generic.List<N5UISpriteLocalize.SpriteData>();
        foreach (SystemLanguage language in labelLanguages)
            labelContinue.listSprite.Add(new N5UISpriteLocalize.SpriteData { language = language, spriteApply = new Sprite("continue_" + language) });
        N5UILangauageSprite labelBest = N5Scenes.Add<Image>("imageBestLabel", gm.textBest.transform).gameObject.AddComponent<N5UILangauageSprite>();
        labelBest.listLanguage = new System.Collections.Generic.List<SystemLanguage>(labelLanguages);
        // Blanks is asked for labelLanguages.Length + 1, here 5, sprites for the 4 listed
        // languages.
        labelBest.listSprite = new System.Collections.Generic.List<Sprite>(N5Scenes.Blanks<Sprite>("best_", labelLanguages.Length + 1));
        GameObject game = UI(gm, ui, "gameRoot")[0];
        UI(gm, game.transform, "textWave", "textLine", "textWaveLineCurrent", "textWaveLineEnd", "textTimeLineRemain",
            "rootTimeLineText", "rootWaveNormal", "rootWaveQuick", "textPricessHP", "textPricessHPMax", "imagePricessHP",
            "imageMobMoveTimer", "imageTimerMark", "buttonPause", "textHaveGemInGame", "textHaveGoldInGame", "textWatchAdRewardInGame",
            "buttonQuickChallengeRecall", "scoreRoot", "princessRoot");
        HideAll(UI(gm, game.transform, "imageTimerMarkRed", "objectTimerHurryUp", "imageReady", "imageGameStart", "imageGameOver",
            "imageMsgGood", "imageMsgNice", "imageWarningMobApproach", "tipShoot", "tipRecall", "tipSkill1", "tipSkill2", "tipSkill3",
            "tipKnightManage", "tipKnightUpgrade", "tipKnightUpgrade1", "textKnightNew", "tipObject"));
        // These calls read roots that the lists above have just set (rootWaveQuick, tipObject), so
        // they must stay after them; on an unset root, .transform throws.
        UI(gm, gm.rootWaveQuick.transform, "textStageQMode");
        gm.tipShoot.AddComponent<N5UITipShoot>();
        gm.tipRecall.AddComponent<N5UITipRecall>();
        gm.imageGameStart.gameObject.AddComponent<LsUIFadein>();
        UI(gm, gm.tipObject.transform, "imagetipFinger", "imagetipTouch", "imagetipDrag", "imagetipFire");

        N5UIAnimationPrincess princess = N5Scenes.Add<N5UIAnimationPrincess>("Princess", gm.princessRoot.transform);
        princess.gameObject.AddComponent<SkinnedMeshRenderer>();
        N5Scenes.Add<N5UIAnimationKnight>("KnightAnimation", gm.princessRoot.transform);

        // Popups, panels and guides: the code shows them when needed.
        HideAll(UI(gm, ui, "tileChangeBonus", "imageTileChange", "rootChallenge", "eventPopupRoot", "rootArrivePopup",
            "rootApplinkPopup", "pauseRoot", "reviewRoot", "shareRoot", "storeGemRoot", "storeGoldRoot", "exitRoot", "exitRootWithCross",
            "canvasRestart", "canvasSetting", "canvasLanguage", "clearRoot", "resultRoot", "bossAlertRoot", "levelupRoot", "knightObject",
            "knightArriveTip", "knightSharePermission", "knightSpecialDetail", "cannonBuyConfirm", "tipKnightManageRemove",
            "rootGuideKnightManage", "rootGuideSkillMetho", "rootGuideSkillSpear", "rootGuideKnightManageButton",
            "rootGuideCannonManage", "rootGuideCannonPurchase", "rootGuideCannonUpgrade", "rootGC", "objectStoreMessage",
            "objectMonthlySaleStartCenter", "objectMonthlySaleStoreTop", "backupMessageRoot", "backupWarnRoot"));
        gm.knightArriveTip.AddComponent<TweenPosition>();
        gm.pauseRoot.AddComponent<N5UIPopupPause>();
        UI(gm, gm.eventPopupRoot.transform, "rawImagePopup");
        UI(gm, gm.rootApplinkPopup.transform, "imageApplinkPopup", "buttonApplinkPopup", "toggleApplinkPopup");
        UI(gm, gm.reviewRoot.transform, "reviewIcon", "reviewOK", "textReviewMessage");
        UI(gm, gm.bossAlertRoot.transform, "imageBossAlert");
        UI(gm, gm.levelupRoot.transform, "rootLevelupUnlock");
        UI(gm, gm.backupMessageRoot.transform, "textBackupMessage");
        // buttonSettingAS is made before the canvasSetting group runs, and Group skips fields
        // already set, so it keeps this object and stays hidden.
        gm.buttonSettingAS = N5Scenes.Add<Button>("buttonSettingAS", gm.canvasSetting.transform);
        gm.buttonSettingAS.gameObject.SetActive(false);
        // [0] is objectStoreGemFrontLayer, hidden as soon as it is made.
        UI(gm, gm.storeGemRoot.transform, "objectStoreGemFrontLayer")[0].SetActive(false);
        UI(gm, gm.knightObject.transform, "knightContents", "cannonBallContents", "scrollRectKnightManage");
        // knightContents was made by the line above, so its RectTransform is looked up only now.
        gm.scrollRectKnightManage.content = gm.knightContents.GetComponent<RectTransform>();
        HideAll(UI(gm, gm.knightObject.transform, "textKnightDisplayNormalNewArrive", "textKnightDisplaySpecialNewArrive"));
        // Each Group call claims the still-null fields whose names contain one of its keys. A
        // field that matches keys of two groups goes under the first one called.
        // buttonQuickChallengeRecall, already made under gameRoot, is skipped by the Quick key.
        Group(gm, gm.rootChallenge, "Quick", "Challenge");
        Group(gm, gm.canvasSetting, "Setting", "toggleBGM", "toggleFxSound", "toggleQuality", "dropDownLanguage", "Backup", "Restore",
            "LeaderBoard", "Achievement", "Logout");
        // rootSettingASMessage exists only because its name holds Setting, so the canvasSetting
        // group made it; hiding it before that call would throw.
        gm.rootSettingASMessage.SetActive(false);
        Group(gm, gm.storeGemRoot, "StoreGem");
        Group(gm, gm.storeGoldRoot, "StoreGold");
        Group(gm, gm.clearRoot, "Clear");
        Group(gm, gm.resultRoot, "Result");
        Group(gm, gm.levelupRoot, "Levelup");
        // The KnightDisplay key makes the three tab toggles read just below.
        Group(gm, gm.knightObject, "KnightManage", "KnightSpecialDetail", "KnightDisplay", "Cannon", "textKnight", "rootKnightView",
            "rootCannonballView", "toggleJoinWar");
        // The panel's tabs stand in one toggle group: the knights tab is on, and one turned on turns the others off.
        Toggle[] tabs = { gm.toggleKnightDisplayNormal, gm.toggleKnightDisplaySpecial, gm.toggleKnightDisplayCannon };
        // The first tab is set on before any listener is added, so nothing fires then. Later, when
        // a tab turns on, the other two are set off; their listeners see on = false and do
        // nothing, so the chain stops after one round.
        tabs[0].isOn = true;
        foreach (Toggle tab in tabs)
            tab.onValueChanged.AddListener(on =>
            {
                foreach (Toggle other in tabs)
                    if (on && other != tab)
                        other.isOn = false;
            });
        Group(gm, gm.rootGC, "GC", "GetSpecial", "UpgradeDone", "StarBefore", "StarAfter", "SecondArrow");

        // Three hidden arrive popups, each with its own toggleNoPopup at the same index.
        gm.arrayArrivePopup = new GameObject[3];
        gm.arrayToggleNewArriveNoPopup = new Toggle[3];
        for (int i = 0; i < 3; i++)
        {
            gm.arrayArrivePopup[i] = new GameObject("arrayArrivePopup" + i);
            gm.arrayArrivePopup[i].transform.SetParent(gm.rootArrivePopup.transform, false);
            gm.arrayArrivePopup[i].SetActive(false);
            gm.arrayToggleNewArriveNoPopup[i] = N5Scenes.Add<Toggle>("toggleNoPopup" + i, gm.arrayArrivePopup[i].transform);
        }
        gm.arrayTipOnClear = new Image[3];
        for (int i = 0; i < 3; i++)
        {
            gm.arrayTipOnClear[i] = N5Scenes.Add<Image>("tipOnClear" + i, gm.clearRoot.transform);
            gm.arrayTipOnClear[i].gameObject.SetActive(false);
        }
        // Six slots, as many as the cannon places laid out in Build; each button carries its Image
        // and a child damage text.
        gm.arrayButtonCannonSlot = new Button[6];
        gm.arrayImageCannonSlot = new Image[6];
        for (int i = 0; i < 6; i++)
        {
            gm.arrayButtonCannonSlot[i] = N5Scenes.Add<Button>("buttonCannonSlot" + i, gm.knightObject.transform);
            gm.arrayImageCannonSlot[i] = gm.arrayButtonCannonSlot[i].gameObject.AddComponent<Image>();
            N5Scenes.Add<Text>("textCannonDamage" + i, gm.arrayButtonCannonSlot[i].transform);
        }
        gm.arrayObjectMonthlySaleAdd = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            gm.arrayObjectMonthlySaleAdd[i] = N5Scenes.Add<Text>("monthlySaleAdd" + i, gm.storeGemRoot.transform).gameObject;
            gm.arrayObjectMonthlySaleAdd[i].SetActive(false);
        }

        gm.knightTemplate = Host.Asset(() => KnightItem("knightTemplate"));
        gm.knightTemplateSpecial = Host.Asset(() => KnightItem("knightTemplateSpecial"));
        gm.dialogUpgrade = N5Scenes.Add<N5UIDialogUpgrade>("dialogUpgrade", gm.knightObject.transform);
        gm.dialogUpgrade.gameObject.SetActive(false);
        gm.cannonBallTemplate = Host.Asset(CannonballItem);
        gm.prefabCanvasPlay = Host.Asset(() => N5Scenes.Add<N5UIDialogPlay>("CanvasPlay").gameObject);
    }

    /// <summary>A knight list item: the copy of its icon scales with its tween when a knight is added.</summary>
    private static GameObject KnightItem(string name)
    {
        N5UIListItemKnight item = N5Scenes.Add<N5UIListItemKnight>(name);
        item.knightIconTemp = N5Scenes.Add<Image>("knightIconTemp", item.transform);
        item.knightIconTemp.gameObject.AddComponent<TweenScale>();
        return item.gameObject;
    }

    /// <summary>A cannonball list item: its buy and upgrade buttons show with their roots.</summary>
    private static GameObject CannonballItem()
    {
        N5UIListItemCannonball item = N5Scenes.Add<N5UIListItemCannonball>("cannonBallTemplate");
        item.rootBuy = Place("rootBuy", item.transform, Vector3.zero).gameObject;
        item.buttonBuy = N5Scenes.Add<Button>("buttonBuy", item.rootBuy.transform);
        item.rootUpgrade = Place("rootUpgrade", item.transform, Vector3.zero).gameObject;
        item.buttonUpgrade = N5Scenes.Add<Button>("buttonUpgrade", item.rootUpgrade.transform);
        return item.gameObject;
    }

    /// <summary>A box collider on the named layer, its centre and size in world units.</summary>
    private static GameObject Box(string name, Transform parent, string layer, Vector3 position, Vector3 size)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        // The position is set in world space after parenting, so the numbers given are world
        // coordinates whatever the parent's placement.
        go.transform.position = position;
        // NameToLayer returns -1 for a name that is not defined among the project's layers, so
        // each name passed in (ground_touch, wall, wall_far) must exist there.
        go.layer = LayerMask.NameToLayer(layer);
        go.AddComponent<BoxCollider>().size = size;
        return go;
    }

    private static Transform Place(string name, Transform parent, Vector3 position)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        // As in Box, this is a world position, not a local offset.
        go.transform.position = position;
        return go.transform;
    }

    private static GameObject Hidden(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        // Unlike Box and Place, this keeps the parent's local origin and starts inactive until the
        // code shows it.
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// Makes the game master's named UI fields under the parent, each an object named after its field
    /// with the field's component, and returns the objects.
    /// </summary>
    private static GameObject[] UI(N5GameMaster gm, Transform parent, params string[] fields)
    {
        // made[i] belongs to fields[i], so callers index the result in argument order; an empty
        // list gives an empty array with no [0].
        GameObject[] made = new GameObject[fields.Length];
        for (int i = 0; i < fields.Length; i++)
        {
            string name = fields[i];
            // GetField with a name alone finds only public fields; a name that is not a public
            // field of N5GameMaster returns null, and reading FieldType then throws.
            FieldInfo field = typeof(N5GameMaster).GetField(name);
            GameObject go = made[i] = new GameObject(name);
            go.transform.SetParent(parent, false);
            if (field.FieldType == typeof(GameObject))
                field.SetValue(gm, go);
            else if (field.FieldType == typeof(Transform) || field.FieldType == typeof(RectTransform))
                field.SetValue(gm, go.transform);
            else
                field.SetValue(gm, go.AddComponent(field.FieldType));
        }
        return made;
    }

    /// <summary>Makes the game master's UI fields not yet set whose names hold one of the keys, under the root.</summary>
    private static void Group(N5GameMaster gm, GameObject root, params string[] keys)
    {
        // Only public instance fields are checked. An array field such as GameObject[] or Toggle[]
        // is neither a GameObject nor a Component type and is skipped, so the arrays are filled by
        // hand after the groups.
        foreach (FieldInfo field in typeof(N5GameMaster).GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            bool ui = field.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(field.FieldType);
            // Contains is case-sensitive, so the key Cannon does not match a name that spells it
            // in lower case.
            if (ui && field.GetValue(gm) == null && Array.Exists(keys, key => field.Name.Contains(key)))
                UI(gm, root.transform, field.Name);
        }
    }

    /// <summary>
    /// Takes UI's result directly, so a list is made and hidden in one call.
    /// </summary>
    private static void HideAll(GameObject[] objects)
    {
        foreach (GameObject go in objects)
            go.SetActive(false);
    }
}
