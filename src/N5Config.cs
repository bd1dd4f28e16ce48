using UnityEngine;

// 수정 된 점은 method가 single line if statement 인데 return 구문이 있으면 꼭 bracket 사용하자
// 그리고 c#으로 새로 생성한 언어들도 앞에 정적 선언된 것을 인스턴스 생성자로 할당하게 되면 선언된 값들이 바뀌게 된다 꼭 주의해야 함
public class N5Config : MonoBehaviour
{
	public const string constVersion = "1.2.2";
	public const string constAppId = "1077407037";

	public float startUIGamePositionTop;
	public float startUIGamePositionBottom;

	public Font[] arrayFont;
	public int startWave = 1;
	public int quickModeSkipStage = 3;  // show stage
	public int quickModeStartStage1 = 261;
	public int quickModeStartStage2 = 811;
	public int quickModeStartStage3 = 1265;
	public int quickModeStartStage4 = 3712;
	public int quickModeStartStage5 = 8304;
	public int quickModeRequireLevel1 = 20;
	public int quickModeRequireLevel2 = 40;
	public int quickModeRequireLevel3 = 52;
	public int quickModeRequireLevel4 = 65;
	public int quickModeRequireLevel5 = 75;
	public int quickModeMaxKnight1 = 35;
	public int quickModeMaxKnight2 = 40;
	public int quickModeMaxKnight3 = 45;
	public int quickModeMaxKnight4 = 50;
	public int quickModeMaxKnight5 = 75;

	public float quickModeMonsterMoveIntervalMax = 15;				// 행진 인터벌의 최대값
	public float quickModeMonsterMoveIntervalDecreaseRatio = 0.9925f;	// 행진 인터벌의 감소비율. 1이면 감소 안함
	public float quickModeMonsterMoveIntervalMin = 2;				// 행진 인터벌의 최소값
	public int quickModeFreeChallengeTry = 1;			// 프리 체인지 기회 (무료로 성공할 경우 젬 보상)
	public int quickModeFreeChallengeTryIncreasGemRatio = 2;	// 보상젬 양 증가비율	(추가스테이지 성공시)
	public int quickModeFreeChallengeTryIncreasGemLimit = 10;	// 한계치 (무료로 성공할 경우 젬 보상)
	public int quickModeFreeChallengeResetPeriodSecond = 60;	// 리셋에 걸리는 시간 (초)

	public int tileSetTotalCount = 5;
	public int tileSetChangeWave = 20;
	public int princessHP = 10;
	public int damageMobNormal = 1;
	public int damageMobMiniboss = 2;
	public int damageMobBoss = 3;
	public int baseKillPoint = 10;
	public int unitBasePriceBuy = 8;
	public int unitPriceUpgrade = 2600;
	public int defaultKnightId = 10001;

	public int displayTouchDragTipStage = 10;
	public int displayRecallTipStage = 5;
	public int displaySkillTipCount1 = 1;			// 메토 (Spell 1)
	public int displaySkillTipCount2 = 5;			// 스피어 (Spell 2)
	public int displaySkillTipCount3 = 5;			// 기사 관리 (Spell 3)

	// 기사 관리 아이콘 2단계 5회
	public int displayKnightManageTipCount = 5;
	public int displayKnightManageGuideCount = 1;
	public int displayMethoUseGuideCount = 1;
	public int displaySpearUseGuideCount = 1;
	public int displayKnightManageUseGuideCount = 1;
	// 캐논
	public int displayKnightUpgradeGuideCount = 1;
	public int displayCannonGuideCount = 1;					// 캐논 활성화
	public int displayCannonPurchaseGuideCount = 1;			// 캐논 구입
	public int displayCannonUpgradeGuideCount = 1;			// 캐논 성능 향상

	// For Test
	public float unitRadius = 1;
	public int spellCostGemMetho = 5;
	public int spellCostGemSpearTrap = 5;
	public int spellCostGoldHeal = 1000;
	public int knightGCCost = 30;       // knight 하나의 gc 비용
	public int stageIntervalPlayWithAd = 20;  // 20회 당 Force Ad 한 번씩 재생
	public int stageMaxJump = 101;

	public int gotoReviewWaveTime = 5;
	public int reviewRewardGem = 5;

	public int shareRewardGem = 5;
	public int gotoShareWaveTime = 5;
	public int adDisplayInterval = 120;
	#region Bullet

	public float maxGuideAngle = 82.5f;
	public int maxPlayOnceEffect = 3;
	public float speedIncreaseTime = 6;
	public float speedIncreaseRatio = 3;
	public float recallTipDisplayTime = 15;

	#endregion
	#region Tower

	public float fireDelayDefault = 0.15f;
	public float fireDelayMin = 0.01f;

	#endregion

	#region Mob

	public int criticalDamagePercentMin = 150;
	public int criticalDamagePercentMax = 250;
	public float criticalDamageBasePercent = 0.05f;

	public float monsterMoveDuration = 20;
	#endregion
	public float allClearRewardForGoldSum = 1;

	#region Camera

	public float startCameraAngleSpeed = 35;
	public float startCameraIdleZoom = 200;
	public float startCameraGameZoom = 305;
	public float startCameraIdleAngle = 30;
	public float startCameraGameAngle = 80;
	public float startUITransitionTime = 1.5f;
	public float startUIIdlePositionTop = 100;
	public float startUIIdlePositionBottom = -420;
	#endregion

	#region Store
    // 인덱스가 0인 것들은 무료 패키지의 재화 보상 갯수
	public int storeGemNumberProductFree = 2;
	public int storeGOLDNumberProductFree = 100;
    // 인덱스가 01 인 것들은 유료 패키지의 재화 보상 갯수
	public int storeGemNumberProduct0 = 20;
	public int storeGemNumberProduct1 = 65;
	public int storeGemNumberProduct2 = 230;
	public int storeGemNumberProduct3 = 800;
    // 인덱스가 00_월 인 것들은 무제한 젬 보상갯수
	public int storeGemNumberProduct0_MonthlyAdd = 6;
	public int storeGemNumberProduct1_MonthlyAdd = 20;
	public int storeGemNumberProduct2_MonthlyAdd = 69;
	public int storeGemNumberProduct3_MonthlyAdd = 240;
    // 인덱스가 02 는 골드 패키지가 요구하는 젬의 양
	public int storeGoldUseGemForGold0 = 5;
	public int storeGoldUseGemForGold1 = 20;
	public int storeGoldUseGemForGold2 = 50;
	public int storeGoldUseGemForGold3 = 100;
    // 인덱스가 03 는 골드 패키지가 보상하는 골드의 양
	public int storeGoldGiveGoldForGold0 = 1000;
	public int storeGoldGiveGoldForGold1 = 10000;
	public int storeGoldGiveGoldForGold2 = 100000;
	public int storeGoldGiveGoldForGold3 = 300000;
	#endregion
	public int percentKnightManageImage0 = 10;
	public int percentKnightManageImage1 = 20;
	public int percentKnightManageImage2 = 30;

	public float bombDamageRatio = 0.5f;
	public float bombHpRatio = 1.5f;

	public static N5Config Static;

	void Awake ()
	{
		Static = this;
		gotoReviewWaveTime = int.MaxValue;
	}

	void OnDestroy ()
	{
		Static = null;
	}

    #region CANNON

	// 캐논 활성화 레벨
	public int cannonActiveLevel = 20;
	// 캐논 탄환 속도
	public float cannonAttackSpeed = 0.5f;
	// 캐논 발사 각도
	public float cannonFireAngle = 60;
	// 캐논 설치 비용
	public int[] arrayCannonArrangePrice = new int[]{ 100, 200, 300, 400, 500, 600 };

	// 캐논볼 하나 가격
	public int cannonCannonballBuyPrice = 1000;
	// 캐논볼 최대 갯수
	public int cannonCannonballHaveMax = 10;

	// 캐논볼 업그레이드 비용
	public int[] arrayCannonBallUpgradeCost = new int[]{ 100, 210, 310, 410, 510, 610, 710, 810, 910, 1010 };
	// 캐논볼 레벨별 데미지
	public int[] arrayCannonBallDamageFromLevel = new int[]{ 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 };

	#endregion

	public int GetCannonballMaxUpgrade ()
	{
		return arrayCannonBallUpgradeCost.Length;
	}

	public int GetDamageMobNormal ()
	{
		int damage = damageMobNormal;
		
		int wave = N5GameMaster.Static.GetCurrentWave ();

		int max = 10;
        int DAMAGE_ADD = 1; 
		if (wave > 1000) {
			if (wave >= 1100) {
				damage = max;
			} else {
				damage = damageMobNormal + (DAMAGE_ADD * ((wave % 100) / 10)); 
				if (damage > max) {
					damage = max;
				}
			}
		}

		Debug.Log (wave + " - " + damage);
		return damage;
	}

	public int GetDamageMobMiniboss ()
	{
		int damage = damageMobMiniboss;
		
		int wave = N5GameMaster.Static.GetCurrentWave ();

		int max = 32;
        int DAMAGE_ADD = 3;
		if (wave > 1000) {
			if (wave >= 1100) {
				damage = max;
			} else {
				damage = damageMobMiniboss + (DAMAGE_ADD * ((wave % 100) / 10)); 
				if (damage > max) {
					damage = max;
				}
			}
		}

		Debug.LogWarning (wave + " - " + damage);
		return damage;
	}
}
