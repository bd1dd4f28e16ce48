/*
 * Sets up the state-machine component that coordinates play, UI and store events: it declares the
 * shared game mode, a static handle to the active instance, inspector references and runtime
 * bookkeeping fields. Awake first subscribes this object to a long list of named events through
 * LsEventListener. It then records the starting scale of four text widgets and fetches the
 * enemy-force and spell-manager components from the same GameObject. Next it resets every level
 * graphic to its parent's origin, hides the app-link button and wires the buttons through
 * RegisterButtonEvent. Publishing itself in Static is the last step, so that handle is only set
 * once every earlier step has finished without throwing.
 */
using DR;
using Norn;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class N5GameMaster : LsState<N5GameMaster.GameState>
{
    #region STATIC_PUBLIC_VALUE:
    /// <summary>
    /// Static, so the value is shared by every N5GameMaster instance and survives scene loads for
    /// the life of the process rather than being tied to this component.
    /// </summary>
    public static GameMode gameMode;
    /// <summary>
    /// Assigned only as the last statement of Awake. Code that reads it before any instance has
    /// finished Awake gets null. If several instances wake, the most recent one overwrites the
    /// earlier one.
    /// </summary>
    public static N5GameMaster Static;
    #endregion

    #region INSPECTOR_PUBLIC_VALUE:
    public bool testFxMode;
    public Transform transformSpawnPlayer;
    public Transform transformGold;
    public GameObject objectSmokeRoot;
    public GameObject objectSpearMark;
    public int currentTileSet;
    /// <summary>
    /// Awake moves each element to local position zero, so every entry must be non-null or Awake
    /// stops with an exception at that loop.
    /// </summary>
    public GameObject[] arrayLevelGrahpic;
    public Texture[] arrayLevelFoothold;
    public Transform[] arrayTransformCannon;
    /// <summary>
    /// HideInInspector keeps these fields out of the inspector even though they are public.
    /// </summary>
    [HideInInspector] public N5UnitPlayer playerScript;
    /// <summary>
    /// Any serialized value is replaced in Awake by the N5EnemyForce found on this same GameObject.
    /// </summary>
    [HideInInspector] public N5EnemyForce enemyForce;

    /// <summary>
    /// Public but hidden from the inspector, unlike quickModeMaxKnight below, which stays editable
    /// there.
    /// </summary>
    [HideInInspector] public int quickModeStartStage;
    public int quickModeMaxKnight;
    #endregion
    #region PRIVATE_VALUE:
    /// <summary>
    /// Like every bool field declared without an initializer, these flags start false under C#
    /// default initialization.
    /// </summary>
    bool gameStarted;
    bool onPressed;
    bool onClicked;
    bool aimStarted;
    float lockAccum;

    Vector3 clickPosition;
    Vector3 movePosition;
    Vector3 movePositionPrev;
    Vector3 releasePosition;
    Vector3 positionDelata;

    /// <summary>
    /// Lists and dictionaries here are created with the object, so code may add to them without a
    /// null check. They start empty, not null.
    /// </summary>
    List<GameObject> listFireballMarkTemp = new List<GameObject>();

    List<int> listKnightHaveID = new List<int>();
    Dictionary<int, int> dicKnightHaveID = new Dictionary<int, int>();
    Dictionary<int, int> dicKnightHaveIDReserve = new Dictionary<int, int>();

    Dictionary<int, N5UIListItemKnight> dicListItemKnight = new Dictionary<int, N5UIListItemKnight>();
    List<N5UIListItemCannonball> listListItemCannonball = new List<N5UIListItemCannonball>();

    /// <summary>
    /// Not serialized; Awake fills it with GetComponent on this GameObject, so it is null if no
    /// N5SpellManager is attached there.
    /// </summary>
    N5SpellManager spellManager;

    /// <summary>
    /// No value is set in the declaration or in Awake, so it stays null until assigned elsewhere.
    /// </summary>
    OrbitCamera orbitCamera;

    /// <summary>
    /// Starts on NORMAL before any UI choice has been made.
    /// </summary>
    KnightDisplay knightDisplay = KnightDisplay.NORMAL;
    /// <summary>
    /// Starts at -1 rather than 0, the default an unset int field would otherwise have.
    /// </summary>
    int kinghtGetRecentID = -1;

    int tipProgress;
    int adWatchRewardCurrent = 0;
    /// <summary>
    /// Starts at 1 rather than 0.
    /// </summary>
    int recentChallengeRequireGem = 1;

    bool newRecord;
    bool onMessage;
    bool onFireballMark;
    bool needUpdateSkillButton;
    bool haveAdWatch;

    bool needGobackStore;
    bool onArrangeKnightItem;

    int watchAdCount;

    float timeScaleOldLevelup;
    float timeScaleOldKnightManage;
    float timeScaleOldAdPopup;
    float timeScaleOldShop;

    int stageGoldSum;
    int stageMobKillCount;
    bool stageOccurBossKill;

    /// <summary>
    /// Stage, wave and line counters are held in PelvovelGuard.CSecureVar&lt;int&gt; wrappers
    /// instead of plain ints. Each wrapper is constructed here, so the fields are never null when
    /// first read.
    /// </summary>
    PelvovelGuard.CSecureVar<int> secureCurrentStage = new PelvovelGuard.CSecureVar<int>();
    PelvovelGuard.CSecureVar<int> secureCurrentWave = new PelvovelGuard.CSecureVar<int>();
    PelvovelGuard.CSecureVar<int> secureCurrentLine = new PelvovelGuard.CSecureVar<int>();

    int princessHP;
    int playerShotCount;
    int tipClearCount;
    /// <summary>
    /// These two per-wave skill flags begin true, unlike the other bools, so both skills start
    /// available.
    /// </summary>
    bool canSkillMeteoPerWave = true;
    bool canSkillSpearPerWave = true;
    bool haveReachedFinalWave;
    bool forceBreakAlert = false;
    bool enableGuideKnightManage = false;

    bool permissionGranted;
    bool permissionDenied;
    AndroidPermission permissionCheck;

    /// <summary>
    /// Created empty with the object, like the other collections, so it can be added to without a
    /// null check.
    /// </summary>
    List<N5UIDigitEffect.AddGoldData> listAddGold = new List<N5UIDigitEffect.AddGoldData>();
    List<int> listNewKnightId = new List<int>();
    #endregion
    #region UI_VALUE:
    public Text textVersion;
    public Text textGold;
    public Text textHave;
    public Text textHaveSlash;
    public Text textHaveMax;

    public Image imageGameLogoChinese;
    public Image imageGameLogo;
    public Image imageGameLogoKorean;
    public Image imageGameLogoJapan;

    public Image imageGameLogoTileChange;
    public Image imageGameLogoChineseTileChange;
    public Image imageGameLogoKoreanTileChange;
    public Image imageGameLogoJapanTileChange;

    public Image imageAppLink;
    public Image imageAppLinkKorean;

    public Image imageTileChange;
    public GameObject tileChangeBonus;

    public Image imageGoldBG;

    public Text textBest;
    public Text textPrincessLevel;
    public Text textPrincessLevelStart;
    public Text textExpCurrent;
    public Text textExpTarget;
    public Text textWave;
    public Text textLine;
    public Text textWaveLineCurrent;
    public Text textWaveLineEnd;
    public Text textStageQMode;
    public Text textTimeLineRemain;
    public GameObject rootTimeLineText;
    public GameObject rootWaveNormal;
    public GameObject rootWaveQuick;
    public GameObject rootChallenge;

    public Text textQuickReqRevel1;
    public Text textQuickReqRevel2;
    public Text textQuickReqRevel3;
    public Text textQuickReqRevel4;
    public Text textQuickReqRevel5;

    public Text textQuickKnightMax1;
    public Text textQuickKnightMax2;
    public Text textQuickKnightMax3;
    public Text textQuickKnightMax4;
    public Text textQuickKnightMax5;

    public Button buttonQuickChallenge1;
    public Button buttonQuickChallenge2;
    public Button buttonQuickChallenge3;
    public Button buttonQuickChallenge4;
    public Button buttonQuickChallenge5;

    public GameObject rootChallengeCost;
    public Button buttonChallengeCostGem;
    public Text textChallengeCostGem;
    public Text textChallengeCostTime;

    public Button buttonQuickChallengeRecall;

    public Image imageGaugeExp;
    public Image imageReady;
    public Image imageGameStart;
    public Image imageGameOver;
    public Image imageMsgGood;
    public Image imageMsgNice;
    public Image imageWarningMobApproach;

    public Button buttonPause;
    public Button buttonAppLink;

    public Image imageAdWatchRewardBG;
    public Text textAdWatchReward;

    public Button buttonSkill1;
    public Text textSkill1;
    public Text textSkillPower1;

    public Button buttonSkill2;
    public Text textSkill2;
    public Text textSkillPower2;

    public Button buttonSkill3;
    public Text textSkill3;
    public Text textSkillPower3;

    public GameObject tipSkill1;
    public GameObject tipSkill2;
    public GameObject tipSkill3;
    public GameObject tipKnightManage;
    public GameObject tipKnightUpgrade;
    public GameObject tipKnightUpgrade1;

    public Text textKnightManagePower;
    public Text textKnightNew;

    public GameObject tipKnightManageRemove;
    public ScrollRect scrollRectKnightManage;

    public Image imageKnightManage0;
    public Image imageKnightManage1;
    public Image imageKnightManage2;

    public GameObject eventPopupRoot;
    public RawImage rawImagePopup;
    public RawImage rawImageCrossPopup;

    public GameObject rootArrivePopup;
    public GameObject[] arrayArrivePopup;
    public Toggle[] arrayToggleNewArriveNoPopup;

    public GameObject rootApplinkPopup;
    public RawImage imageApplinkPopup;
    public Button buttonApplinkPopup;
    public Toggle toggleApplinkPopup;

    public Image[] arrayTipOnClear;

    public ParticleSystem particleLevelup;

    public GameObject startRoot;
    public GameObject gameRoot;
    public GameObject pauseRoot;
    public GameObject reviewRoot;
    public GameObject shareRoot;
    public GameObject storeGemRoot;
    public GameObject storeGoldRoot;
    public GameObject exitRoot;
    public GameObject exitRootWithCross;

    public GameObject topRoot;
    public GameObject bottomRoot;
    public GameObject prefabCanvasPlay;
    public GameObject princessRoot;
    public GameObject canvasRestart;
    public GameObject reviewIcon;
    public GameObject reviewOK;
    public Text textReviewMessage;

    public Transform scoreRoot;
    public RectTransform canvasRoot;

    public GameObject canvasSetting;
    public GameObject canvasLanguage;
    public Button buttonLogout;
    public Button buttonLeaderboardResult;
    public Button buttonContinue;
    public Button buttonDatabakcup;
    public Button buttonDataRestore;
    public Button buttonSettingClose;
    public GameObject backupMessageRoot;
    public GameObject backupWarnRoot;
    public Text textBackupMessage;
    public Button buttonSettingNick;
    public Text textSettingNick;

    public Button buttonSettingAS;
    public GameObject rootSettingASMessage;

    public Toggle toggleBGM_On;
    public Toggle toggleBGM_Off;
    public Toggle toggleFxSound_On;
    public Toggle toggleFxSound_Off;
    public Toggle toggleQuality_High;
    public Toggle toggleQuality_Low;
    public Dropdown dropDownLanguage;

    public GameObject tipShoot;
    public GameObject tipRecall;

    public Text textPricessHP;
    public Text textPricessHPMax;
    public Image imagePricessHP;

    public Image imageMobMoveTimer;
    public Image imageTimerMark;
    public Image imageTimerMarkRed;
    public GameObject objectTimerHurryUp;

    public GameObject clearRoot;
    public Image imageClearTitleChn;
    public Image imageClearTitleEng;
    public Image imageClearTitleKor;
    public Image imageClearTitleJap;
    public Text textClearStageNo;
    public Text textClearBestScore;
    public Image imageClearNewRecord;
    public Image imageClearShareIconGoogle;
    public Image imageClearShareIconApple;
    public Button buttonClearNext;
    public Button buttonClearOK;
    public Text textClearMessage;
    public Text textClearFailMessage;
    public Text textClearAdRewardGem;
    public Button buttonClearWatchAd;
    public Text textClearReward;


    public GameObject resultRoot;
    public Text textResultStageNo;
    public Text textResultStageNoBest;
    public Image imageResultNewRecord;
    public Image imageResultShareIconGoogle;
    public Image imageResultShareIconApple;

    public GameObject bossAlertRoot;
    public Image imageBossAlert;

    public GameObject levelupRoot;
    public Text textLevelupNext;
    public Text textLevelupValueSkill1;
    public Text textLevelupValueSkill1Next;
    public Image imageLevelupValueSkill1Arrow;
    public Text textLevelupValueSkill2;
    public Text textLevelupValueSkill2Next;
    public Image imageLevelupValueSkill2Arrow;
    public Text textLevelupHave;
    public Text textLevelupHaveMax;
    public Text textLevelupHealth;
    public Text textLevelupDesc1;
    public Text textLevelupDesc2;
    public Text textLevelupDesc3;
    public Text textLevelupDesc4;
    public GameObject rootLevelupUnlock;
    public Image imageLevelupUnlockBlack;
    public Image imageLevelupUnlockKnight;

    public GameObject tipObject;
    public Image imagetipFinger;
    public Image imagetipTouch;
    public Image imagetipDrag;
    public Image imagetipFire;

    public GameObject knightObject;
    public Button buttonKnightManage;
    public Button buttonKnightManageDelete;
    public Text textKnightPower;
    public Text textKnightNumber;
    public Text textKnightNumberTotal;
    public GameObject rootKnightView;
    public GameObject rootCannonballView;
    public GameObject knightContents;
    public GameObject knightTemplate;
    public GameObject cannonBallContents;
    public GameObject cannonBallTemplate;
    public GameObject knightTemplateSpecial;
    public GameObject knightArriveTip;
    public Button[] arrayButtonCannonSlot;
    public Image[] arrayImageCannonSlot;
    public Sprite spriteCannonOccufied;
    public Sprite spriteCannonEmpty;
    public GameObject cannonBuyConfirm;
    public Image imageKnightManageHeroIcon;
    public Image imageKnightManageCannonIcon;
    public Text textCannonNonActiveMessage;
    public Text textCannonBuyPrice;

    public Image knightArriveIcon;
    public Text knightArrivePower;

    public GameObject knightSharePermission;

    public GameObject knightSpecialDetail;
    public Text textKnightSpecialDetailName;
    public Text textKnightSpecialDetail;
    public Text textKnightSpecialDetail2;
    public Text textKnightSpecialDetailPower;
    public Text textKnightSpecialDetailPowerUp;
    public Image imageKnightSpecialDetailLevel;
    public Image imageKnightSpecialDetailPowerup;
    public Image imageKnightSpecialDetail;
    public N5UIDialogUpgrade dialogUpgrade;
    public RectTransform transformKnightSpecialDetail;

    public Toggle toggleJoinWar;

    public Text textHaveGem;
    public Text textHaveGold;
    public Text textHaveGemInGame;
    public Text textHaveGoldInGame;
    public Text textKnightManageGoldHave;
    public Text textKnightManageGemHave;

    public Button buttonShopGem;
    public Button buttonWatchAd;
    public Text textWatchAdReward;
    public Text textWatchAdRewardInGame;

    public Button buttonStoreGemWatchAd;
    public Image imageStoreGemWatchAd;
    public Text textStoreGemHaveGem;
    public Text textStoreGemHaveGold;
    public Text textStoreGemNumberFree;
    public Text textStoreGemNumber0;
    public Text textStoreGemNumber1;
    public Text textStoreGemNumber2;
    public Text textStoreGemNumber3;

    public Text textStoreGemPrice0;
    public Text textStoreGemPrice1;
    public Text textStoreGemPrice2;
    public Text textStoreGemPrice3;

    public Text textStoreGemAdRemainTime;
    public GameObject objectStoreGemFrontLayer;

    public Button buttonStoreGoldWatchAd;
    public Image imageStoreGoldWatchAd;
    public Text textStoreGoldHaveGem;
    public Text textStoreGoldHaveGold;
    public Text textStoreGoldNumberFree;

    public Text textStoreGoldChangeGold0;
    public Text textStoreGoldChangeGold1;
    public Text textStoreGoldChangeGold2;
    public Text textStoreGoldChangeGold3;

    public Text textStoreGoldUseGem0;
    public Text textStoreGoldUseGem1;
    public Text textStoreGoldUseGem2;
    public Text textStoreGoldUseGem3;

    public Button buttonStoreGoldChangeGold0;
    public Button buttonStoreGoldChangeGold1;
    public Button buttonStoreGoldChangeGold2;
    public Button buttonStoreGoldChangeGold3;

    public Image imageStoreGoldChangeGold0;
    public Image imageStoreGoldChangeGold1;
    public Image imageStoreGoldChangeGold2;
    public Image imageStoreGoldChangeGold3;

    public Text textStoreGoldAdRemainTime;

    public GameObject objectStoreMessage;

    public GameObject objectMonthlySaleStartCenter;
    public GameObject objectMonthlySaleStoreTop;
    public GameObject[] arrayObjectMonthlySaleAdd;


    public GameObject rootGuideKnightManage;
    public GameObject rootGuideSkillMetho;
    public GameObject rootGuideSkillSpear;
    public GameObject rootGuideKnightManageButton;
    public GameObject rootGuideCannonManage;
    public GameObject rootGuideCannonPurchase;
    public GameObject rootGuideCannonUpgrade;

    public GameObject rootGC;
    public Animator animGCStart;
    public Animator animGCEnd;
    public Image imageGCKnight;
    public Text textGCKnightPower;
    public Text textGCKnightCost;
    public Animator animGetSpecial;
    public Image imageGetSpecialKnightIcon;
    public Text textGetSpecialName;
    public Text textGetSpecialAttack;
    public Text textGetSpecialDesc;
    public Text textGetSpecialDesc2;

    public Animator animUpgradeDone;
    public Image imageUpgradeDoneIcon;
    public Image imageSecondArrow;
    public Image imageStarBefore;
    public Image imageStarAfter;
    public Text textUpgradeDoneTitle;
    public Text textUpgradeDoneAttackPrev;
    public Text textUpgradeDoneAttack;
    public Text textUpgradeDoneDescPrev;
    public Text textUpgradeDoneDesc;
    public Text textUpgradeDoneDesc2Prev;
    public Text textUpgradeDoneDesc2;
    public Button buttonCloseUpgradeDone;

    public Image imageBackupIOS;
    public Image imageBackupAndroid;

    public Image imageRestoreIOS;
    public Image imageRestoreAndroid;
    public Button buttonLeaderBoardIOS;
    public Button buttonLeaderBoardAndroid;
    public Button buttonAchievementIOS;
    public Button buttonAchievementAndroid;

    public Toggle toggleKnightDisplayNormal;
    public Toggle toggleKnightDisplaySpecial;
    public Toggle toggleKnightDisplayCannon;

    public Text textKnightDisplayNormalNewArrive;
    public Text textKnightDisplaySpecialNewArrive;
    #endregion

    /// <summary>
    /// The int fields from here on start at zero under C# default initialization until code assigns
    /// them.
    /// </summary>
    int cannonRecentSelected;

    int knightPowerOnManage;
    int knightNumberOnManage;
    int knightStrongestOnManage;

    /// <summary>
    /// Baseline scales captured once in Awake from the authored scene values. Awake does not set
    /// originalLocalScaleAlert, so it keeps the default Vector3 of zero unless assigned elsewhere.
    /// </summary>
    Vector3 originalLocalScaleGold;
    Vector3 originalLocalScaleAttack;
    Vector3 originalLocalScaleWave;
    Vector3 originalLocalScaleAlert;
    Vector3 originalLocalScaleAdReward;

	/// <summary>
	/// Order matters here. Listeners are registered before any inspector reference is touched, and
	/// Static is set last. If a dereference below throws, this instance is already subscribed to
	/// every event but never becomes N5GameMaster.Static.
	/// </summary>
	void Awake()
	{
        // Each call hands LsEventListener an event name and this object as receiver. Doing it in
        // Awake means Unity has run it before any Start call on objects loaded with the scene, so
        // events raised from Start methods can already reach this instance.
        LsEventListener.AddListener("EVENT_KILL_ENEMY", this);
        LsEventListener.AddListener("EVENT_KILL_ENEMY_BOSS", this);
        LsEventListener.AddListener("EVENT_REFRESH_UI", this);
        LsEventListener.AddListener("EVENT_END_OF_GAME", this);
        LsEventListener.AddListener("EVENT_ADD_GOLD", this);
        LsEventListener.AddListener("EVENT_ADD_GEM", this);
        LsEventListener.AddListener("EVENT_MONSTER_APPROACH_WARNING", this);

        // Subscribes to game-flow events: stage and wave progression, game start, return to idle,
        // all-clear, and the good and nice message popups.
        LsEventListener.AddListener("EVENT_NEXT_STAGE", this);
        LsEventListener.AddListener("EVENT_NEXT_WAVE", this);
        LsEventListener.AddListener("EVENT_START_GAME", this);
        LsEventListener.AddListener("EVENT_GOTO_IDLE", this);
        LsEventListener.AddListener("EVENT_ALL_CLEAR", this);
        LsEventListener.AddListener("EVENT_UI_MSG_NICE", this);
        LsEventListener.AddListener("EVENT_UI_MSG_GOOD", this);

        // Subscribes to combat-state events: player state, damage, HP recovery and the enemy
        // movement timer.
        LsEventListener.AddListener("EVENT_PLAYER_STATE", this);
        LsEventListener.AddListener("EVENT_SET_DAMAGE", this);
        LsEventListener.AddListener("EVENT_RECOVER_HP", this);
        LsEventListener.AddListener("EVENT_UI_SET_MOBMOVE_TIMER", this);

        // Subscribes to knight events (spawning in the field and arrival), then spell start and
        // end, experience gain, boss alert, foothold texture and recall tip.
        LsEventListener.AddListener("EVENT_SPAWN_KNIGHT_IN_FIELD", this);
        LsEventListener.AddListener("EVENT_SPAWN_KNIGHT_ARRIVE", this);

        LsEventListener.AddListener("EVENT_SPELL_START", this);
        LsEventListener.AddListener("EVENT_SPELL_END", this);

        LsEventListener.AddListener("EVENT_ADD_EXP", this);
        LsEventListener.AddListener("EVENT_UI_MSG_BOSS_ALERT", this);

        LsEventListener.AddListener("EVENT_APPLY_FOOTHOLD_TEXTURE", this);

        LsEventListener.AddListener("EVENT_DISPLAY_RECALL_TIP", this);

        // Subscribes to store events (initialization and gem and gold purchases), the exit UI and
        // backup save and load.
        LsEventListener.AddListener("EVENT_STORE_INITIALIZED", this);
        LsEventListener.AddListener("EVENT_STORE_BUY_GEM", this);
        LsEventListener.AddListener("EVENT_STORE_BUY_GOLD", this);

        LsEventListener.AddListener("EVENT_UI_EXIT", this);

        LsEventListener.AddListener("EVENT_BACKUP_SAVE", this);
        LsEventListener.AddListener("EVENT_BACKUP_LOAD", this);

        // Subscribes to a failed gem purchase, knight upgrade open and close, store-opening
        // requests and cannon placement.
        LsEventListener.AddListener("EVENT_STORE_BUY_GEM_FAIL", this);
        LsEventListener.AddListener("EVENT_UPGRADE_KNIGHT", this);
        LsEventListener.AddListener("EVENT_OPEN_STORE_GOLD", this);
        LsEventListener.AddListener("EVENT_OPEN_STORE_GEM", this);
        LsEventListener.AddListener("EVENT_UPGRADE_KNIGHT_CLOSE", this);
        LsEventListener.AddListener("EVENT_PLACE_CANNON", this);

        // The last subscription covers the knight-manage power display.
        LsEventListener.AddListener("EVENT_UI_KNIGHT_MANAGE_POWER", this);

        // Each line reads a serialized Text reference, so textGold, textHave, textWave and
        // textAdWatchReward must all be assigned in the inspector. If any is null, Awake throws
        // here and every later step, including setting Static, is skipped.
        originalLocalScaleGold = textGold.transform.localScale;
        originalLocalScaleAttack = textHave.transform.localScale;
        originalLocalScaleWave = textWave.transform.localScale;
        originalLocalScaleAdReward = textAdWatchReward.transform.localScale;

		// GetComponent searches only this GameObject, not its children or parents. If a component
		// is absent, the field is left null and nothing here reports it.
		enemyForce = gameObject.GetComponent<N5EnemyForce>();
        spellManager = gameObject.GetComponent<N5SpellManager>();

        // Blanks the version label at startup, whatever text the scene authored into it.
        textVersion.text = "";

        // Each graphic is moved to its parent's origin. For example, one placed at local (3, 0,
        // -2) in the scene ends up at (0, 0, 0), so authored offsets in the scene have no effect
        // at runtime.
        foreach (GameObject obj in arrayLevelGrahpic)
        {
            obj.transform.localPosition = Vector3.zero;
        }

        // Only the button's GameObject is deactivated, so its listeners and references stay in
        // place and setting it active again restores it.
        buttonAppLink.gameObject.SetActive(false);

        // Runs while Static is still unset. Anything it triggers that reads N5GameMaster.Static
        // sees null or an earlier instance, not this one.
        RegisterButtonEvent();

        // Assigned last so the static handle only points at an instance whose Awake completed
        // without throwing.
        N5GameMaster.Static = this;
    }
}
