/*
 * Knight upgrade dialog. Initialize registers the close handler and calls RefreshUI. RefreshUI
 * closes the dialog if the knight cannot be upgraded; otherwise it fills in the name, icon, star,
 * power, up to two skill descriptions for the current and next level, and the gem cost. The
 * upgrade button recomputes the cost. If there are enough gems, it raises the level, spends the
 * gems, saves, and broadcasts refresh and upgrade events; if not, it opens the gem store.
 */
using UnityEngine;
using UnityEngine.UI;


public class N5UIDialogUpgrade : MonoBehaviour {
	public Text textName;
	public Text textCostGem;

	public Image imageIcon;
	public Image imageStar;

	public Text textBefore0;
	public Text textBefore1;
	public Text textBefore2;

	public Text textAfter0;
	public Text textAfter1;
	public Text textAfter2;

	public Button buttonUpgrade;
	public Button buttonCancel;

	public GameObject objectTip1;
	public GameObject objectTip2;

	private int knightId;

	private int upgradeId;
	private int levelCurrent;
	private int upgradeCost;

	void Awake() {
		buttonUpgrade.onClick.AddListener(() => {
			// Uses upgradeId and levelCurrent cached by RefreshUI, so Initialize must have run
			// before the first click.
			upgradeCost = N5Data.Static.GetUpgradeCost(upgradeId, levelCurrent+1);
			if(N5Inven.Static.haveGem >= upgradeCost) {
				int knightLevel = N5Inven.Static.GetKnightLevel(knightId);
				// The new level comes from a fresh inventory read, not from the cached
				// levelCurrent.
				N5Inven.Static.SetKnightLevel(knightId, knightLevel + 1);
				N5Inven.Static.haveGem -= upgradeCost;

				// Both saves happen after the gems are deducted, so the saved data already
				// includes the new level and the lower gem total.
				N5Application.Static.SaveGameRecent();
				N5Application.Static.Save();

				LsEventListener.Broadcast("EVENT_REFRESH_UI");
				LsEventListener.Broadcast("EVENT_UPGRADE_KNIGHT", knightId);
			}
			else {
				LsEventListener.Broadcast("EVENT_OPEN_STORE_GEM");
			}
		});
		buttonCancel.onClick.AddListener(() => {
			OnClose();
		});
	}
	void OnClose() {
		gameObject.SetActive(false);
		LsEventListener.Broadcast("EVENT_UPGRADE_KNIGHT_CLOSE", knightId);
		// OnClose can also run from RefreshUI, so unregistering here stops a stale close handler
		// from remaining.
		N5SceneManager.Static.UnregisterClose(OnClose);
	}

	public void Initialize(int inId) {
		N5SceneManager.Static.RegisterClose(OnClose);
		knightId = inId;
		RefreshUI();
	}
	public void RefreshUI() {
		// Check Upgrade
		bool canUpgrade = N5Inven.Static.CanUpgrade(knightId);
		if(canUpgrade == false) {
			// Closes at once when no upgrade is possible, for example when a refresh finds the
			// knight can no longer be upgraded.
			OnClose();
			return;
		}
		// canUpgrade is always true at this point, because the false case returned above.
		buttonUpgrade.interactable = canUpgrade;

		// Level
		levelCurrent = N5Inven.Static.GetKnightLevel(knightId);
	
		// Name
		textName.text = N5Data.Static.GetString(N5Data.Static.GetNameFromKnightTable(knightId));

		// Icon
		Sprite spriteIcon = Resources.Load<Sprite>("Sprites/knight/" + N5Data.Static.GetIconFromKnightTable(knightId) );
		imageIcon.sprite = spriteIcon;

		// Star
		Sprite spriteStar = Resources.Load<Sprite>("Sprites/star/star" + levelCurrent.ToString());
		imageStar.enabled = (spriteStar != null) ? true : false;
		imageStar.sprite = spriteStar;
	
		// Upgrade Id
		upgradeId = N5Data.Static.GetUpgradeFromKnightTable(knightId);

		// Power 
		int powerBefore = N5Data.Static.GetPowerFromKnightTable(knightId, levelCurrent);
		int powerAfter = N5Data.Static.GetPowerFromKnightTable(knightId, levelCurrent+1);
		textBefore0.text = "POW." + powerBefore.ToString();
		textAfter0.text = "POW." + powerAfter.ToString();

		// Skill
		int skillType = N5Data.Static.GetSkillType(knightId);
		// A skill type of 0 or less hides both rows for the first skill.
		if(skillType > 0) {
			// Value
			textBefore1.enabled = true;
			textAfter1.enabled = true;
			int skillValue1 = N5Data.Static.GetSkillValue1(knightId, levelCurrent);
			int skillValue2 = N5Data.Static.GetSkillValue2(knightId, levelCurrent);
			int skillValue1After = N5Data.Static.GetSkillValue1(knightId, levelCurrent+1);
			int skillValue2After = N5Data.Static.GetSkillValue2(knightId, levelCurrent+1);

			// The description id and the two skill values are passed to GetString, once for the
			// current level and once for the next.
			textBefore1.text = N5Data.Static.GetString(N5Data.Static.GetSkillDescFromKnightTable(knightId), 
			                                           skillValue1, 
			                                           skillValue2);
			textAfter1.text = N5Data.Static.GetString(N5Data.Static.GetSkillDescFromKnightTable(knightId), 
			                                          skillValue1After, 
			                                          skillValue2After);
		}
		else {
			textBefore1.enabled = false;
			textAfter1.enabled = false;
		}

		// Skill2
		int skillType2 = N5Data.Static.GetSkillType_2(knightId);
		// Same layout as the first skill, using the second skill's table lookups.
		if(skillType2 > 0) {
			// Value
			textBefore2.enabled = true;
			textAfter2.enabled = true;
			int skillValue1 = N5Data.Static.GetSkillValue1_2(knightId, levelCurrent);
			int skillValue2 = N5Data.Static.GetSkillValue2_2(knightId, levelCurrent);
			int skillValue1After = N5Data.Static.GetSkillValue1_2(knightId, levelCurrent+1);
			int skillValue2After = N5Data.Static.GetSkillValue2_2(knightId, levelCurrent+1);

			textBefore2.text = N5Data.Static.GetString(N5Data.Static.GetSkillDescFromKnightTable2(knightId), 
			                                           skillValue1, 
			                                           skillValue2);
			textAfter2.text = N5Data.Static.GetString(N5Data.Static.GetSkillDescFromKnightTable2(knightId), 
			                                          skillValue1After, 
			                                          skillValue2After);
		}
		else {
			textBefore2.enabled = false;
			textAfter2.enabled = false;
		}

		// Upgrade Cost
		if(canUpgrade == true) {
			// Shows the cost of the next level, the same value the upgrade button recomputes when
			// clicked.
			upgradeCost = N5Data.Static.GetUpgradeCost(upgradeId, levelCurrent+1);
			textCostGem.text = upgradeCost.ToString();
		}
	}
}
