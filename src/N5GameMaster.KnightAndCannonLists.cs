/*
 * Builds and drives the knight and cannon management panel: it pauses game time, counts owned and
 * reserve knights by table id, then fills either a knight list or the cannon slot view through
 * coroutines paced in real time. CoroutineDelayKnightsPanel is the entry point; it resets the
 * shared collections (dicKnightHaveID, dicKnightHaveIDReserve, listKnightHaveID,
 * dicListItemKnight, listListItemCannonball) that CoroutineKnightDisplay, CoroutineCannonDisplay,
 * the sell picker and the counters read afterwards. A cannon slot click either lists that cannon's
 * balls or opens a purchase popup, whose confirm spends gold, adds a cannon and redraws the view.
 * The knight gacha handler checks gems, then plays a timed reveal that draws a knight, adds it and
 * deducts the cost. Guide popups appear a limited number of times, using counters kept in the save
 * data.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class N5GameMaster
{
	/// <summary>
	/// Fills the panel for the given inventory list and must run as a coroutine. The three display
	/// toggles stay non-interactable until the nested display coroutine has finished.
	/// </summary>
	private System.Collections.IEnumerator CoroutineDelayKnightsPanel(System.Collections.Generic.List<N5Inven.Unit> listInven)
	{
		// ESC protection and the disabled toggles are undone only at the end of this coroutine,
		// after the list is complete.
		N5SceneManager.Static.protectESC = true;
		toggleKnightDisplayNormal.interactable = false;
		toggleKnightDisplaySpecial.interactable = false;
		toggleKnightDisplayCannon.interactable = false;

		onArrangeKnightItem = true;
		// The previous time scale is stored in timeScaleOldKnightManage before pausing. With
		// timeScale at 0, every wait in this file measures realtimeSinceStartup, because scaled
		// time would never advance.
		timeScaleOldKnightManage = UnityEngine.Time.timeScale;
		UnityEngine.Time.timeScale = 0f;

		SetDigitWithScaling(N5Inven.Static.haveGold, textKnightManageGoldHave);
		SetDigitWithScaling(N5Inven.Static.haveGem, textKnightManageGemHave);
		SetDigitWithScaling(N5Config.Static.knightGCCost, textGCKnightCost);

		// All per-build collections are emptied first. The dictionaries are filled with Add, which
		// throws on a key that is already present, so a rebuild without this reset would fail on
		// the first repeated id.
		listKnightHaveID.Clear();
		dicKnightHaveID.Clear();
		dicKnightHaveIDReserve.Clear();
		dicListItemKnight.Clear();
		listListItemCannonball.Clear();

		// Any mode other than NORMAL or SPECIAL is treated as the cannon view.
		bool normalOrSpecial = (knightDisplay == KnightDisplay.NORMAL || knightDisplay == KnightDisplay.SPECIAL);

		// This is only a first setting. CoroutineKnightDisplay narrows it further, also requiring
		// more knights than the princess-level maximum.
		this.buttonKnightManageDelete.interactable = (knightDisplay == KnightDisplay.NORMAL);
		rootCannonballView.SetActive(!normalOrSpecial);
		rootKnightView.SetActive(normalOrSpecial);

		// Both display coroutines are started by name, so they can be stopped by name here. This
		// keeps an earlier build from adding items to the freshly cleared collections.
		StopCoroutine("CoroutineKnightDisplay");
		StopCoroutine("CoroutineCannonDisplay");

		RefreshKnightManagePowerSection();

		int count;
		// The first time an id is seen in either source, it gets an entry in both dictionaries, so
		// a listed id always finds at least 0 in each. Example: inventory ids [3, 3, 7] and
		// reserve ids [7, 9] give dicKnightHaveID {3:2, 7:1, 9:0}, dicKnightHaveIDReserve {3:0,
		// 7:1, 9:1} and listKnightHaveID [3, 7, 9] before sorting.
		foreach (N5Inven.Unit unit in listInven)
		{
			count = 0;
			if (dicKnightHaveID.ContainsKey(unit.tableID) == true)
			{
				count = dicKnightHaveID[unit.tableID];
			}
			else
			{
				dicKnightHaveID.Add(unit.tableID, 0);
				dicKnightHaveIDReserve.Add(unit.tableID, 0);
			}

			count++;
			dicKnightHaveID[unit.tableID] = count;

			if (listKnightHaveID.Contains(unit.tableID) == false)
				listKnightHaveID.Add(unit.tableID);
		}

		// Reserve units are counted the same way into the reserve dictionary. An id owned only in
		// reserve still appears in listKnightHaveID.
		foreach (N5Inven.Unit unit in N5Inven.Static.GetUnitListReserve())
		{
			count = 0;
			if (dicKnightHaveIDReserve.ContainsKey(unit.tableID) == true)
			{
				count = dicKnightHaveIDReserve[unit.tableID];
			}
			else
			{
				dicKnightHaveIDReserve.Add(unit.tableID, 0);
				dicKnightHaveID.Add(unit.tableID, 0);
			}

			count++;
			dicKnightHaveIDReserve[unit.tableID] = count;

			if (listKnightHaveID.Contains(unit.tableID) == false)
				listKnightHaveID.Add(unit.tableID);
		}

		// Orders "sp" knights ahead of the others, then each group by descending table power.
		// Equal powers compare as 0, and List.Sort is unstable, so their relative order is not
		// kept. In NORMAL mode CoroutineKnightDisplay sorts this list again.
		listKnightHaveID.Sort((int leftId, int rightId) =>
		{
			bool leftSp = N5Data.Static.IsTypeFromKnightTable("sp", leftId);
			bool rightSp = N5Data.Static.IsTypeFromKnightTable("sp", rightId);
			if (leftSp != rightSp)
				return leftSp == true ? -1 : 1;

			if (N5Data.Static.GetPowerFromKnightTable(leftId) == N5Data.Static.GetPowerFromKnightTable(rightId))
				return 0;

			if (N5Data.Static.GetPowerFromKnightTable(leftId) >= N5Data.Static.GetPowerFromKnightTable(rightId))
				return -1;

			return 1;
		});

		// Yielding the started coroutine suspends this one until the chosen display coroutine has
		// run to completion.
		if (normalOrSpecial == true)
			yield return StartCoroutine("CoroutineKnightDisplay");
		else
			yield return StartCoroutine("CoroutineCannonDisplay");

		// listNewKnightId was read during the build to mark newly arrived knights; clearing it
		// limits those marks to this build.
		onArrangeKnightItem = false;
		listNewKnightId.Clear();

		N5SceneManager.Static.protectESC = false;
		toggleKnightDisplayNormal.interactable = true;
		toggleKnightDisplaySpecial.interactable = true;
		toggleKnightDisplayCannon.interactable = true;

		// Runs only after the list is built and the toggles are enabled again. The tutorial id is
		// stored as the recent knight and handed by name to the slot coroutine.
		if (this.tipKnightUpgrade.activeSelf == true)
		{
			// 티칭 가이드
			kinghtGetRecentID = GetKnightLevelZeroForTutorial();
			StartCoroutine("CoroutineSetRecentGCKnightSlot", kinghtGetRecentID);
		}
	}

	/// <summary>
	/// Redraws the cannon slots, then the ball list for one cannon. Every slot is reset to the
	/// empty sprite first, so a slot without a cannon never keeps the occupied sprite from a
	/// previous draw.
	/// </summary>
	private System.Collections.IEnumerator CoroutineCannonDisplay()
	{
		bool princessOverCannonActive;
		for (int i = 0; i < arrayImageCannonSlot.Length; i++)
		{
			arrayImageCannonSlot[i].sprite = spriteCannonEmpty;
			arrayImageCannonSlot[i].SetNativeSize();
		}

		// Below cannonActiveLevel the slot buttons are disabled, the notice is shown, and the
		// coroutine ends without drawing any cannon or ball.
		princessOverCannonActive = (N5Inven.Static.princessLevel >= N5Config.Static.cannonActiveLevel);
		foreach (UnityEngine.UI.Button button in arrayButtonCannonSlot)
		{
			button.interactable = princessOverCannonActive;
		}
		textCannonNonActiveMessage.gameObject.SetActive(!princessOverCannonActive);
		if (princessOverCannonActive == false)
		{
			yield break;
		}

		System.Collections.Generic.List<N5Inven.Cannon> listCannon = N5Inven.Static.GetCannonList();
		// Sorting by ascending slot makes the pop-in animation run slot by slot. cannonSlot is
		// used directly as an index into both slot arrays, so it must be below their lengths.
		listCannon.Sort((N5Inven.Cannon left, N5Inven.Cannon right) =>
		{
			if (left.cannonSlot < right.cannonSlot)
				return -1;
			else
				return 1;
		});

		foreach (N5Inven.Cannon cannon in listCannon)
		{
			var aButton = arrayButtonCannonSlot[cannon.cannonSlot];
			arrayImageCannonSlot[cannon.cannonSlot].sprite = spriteCannonOccufied;
			arrayImageCannonSlot[cannon.cannonSlot].SetNativeSize();

			var srcScale = arrayImageCannonSlot[cannon.cannonSlot].transform.localScale;

			// Each occupied slot bounces from 1.5 times its current scale back to that scale over
			// 0.2 s. For a scale of (1, 1, 1), the tween starts at (1.5, 1.5, 1.5).
			var tween = TweenScale.Begin(arrayImageCannonSlot[cannon.cannonSlot].gameObject, 0.2f, srcScale);
			tween.from = srcScale * 1.5f;
			tween.style = UITweener.Style.Once;
			tween.method = UITweener.Method.BounceIn;

			// A 0.1 s real-time pause between cannons staggers the animations.
			float timeStart = UnityEngine.Time.realtimeSinceStartup;
			while (UnityEngine.Time.realtimeSinceStartup - timeStart < 0.1f)
			{
				yield return null;
			}
		}

		// Prefers the last selected slot; if that slot is empty, falls back to the lowest-index
		// occupied slot. With no cannons at all, aCannon stays null and no ball list is drawn.
		N5Inven.Cannon aCannon = N5Inven.Static.GetCannonFromSlot(cannonRecentSelected);
		if (aCannon == null)
		{
			for (int i = 0; i < arrayImageCannonSlot.Length; i++)
			{
				aCannon = N5Inven.Static.GetCannonFromSlot(i);
				if (aCannon != null)
					break;
			}
		}

		var gameData = N5Application.Static.saveData;
		if (listCannon.Count < 1)
		{
			// The purchase guide appears only when all of these hold: no cannon is owned, the
			// guide is not already open, it has been shown fewer than
			// displayCannonPurchaseGuideCount times, and the cannon guide has reached its own
			// count. So the cannon guide always comes first.
			if (rootGuideCannonPurchase.activeSelf == false &&
				gameData.guideKnightManageCannonPurchase < N5Config.Static.displayCannonPurchaseGuideCount &&
				gameData.guideKnightManageCannon >= N5Config.Static.displayCannonGuideCount)
			{
				// Waits one frame before showing the guide. The incremented counter is then saved
				// with the rest of saveData.
				yield return null;

				gameData.guideKnightManageCannonPurchase++;
				rootGuideCannonPurchase.SetActive(true);

				N5Application.Static.Save();
			}
		}

		if (aCannon != null)
		{
			// Remembers the chosen slot for the next redraw and for a buy popup.
			// RefreshCannonDamage runs only after the ball list coroutine has finished.
			cannonRecentSelected = aCannon.cannonSlot;
			StopCoroutine("CoroutineDisplayCannonball");
			yield return StartCoroutine("CoroutineDisplayCannonball", aCannon);
			RefreshCannonDamage();
		}
	}

	/// <summary>
	/// Fills the ball list for one cannon: one item per owned ball, then empty items up to
	/// cannonCannonballHaveMax. Only the tracking list is cleared here; ON_CLICK_CANNON_SELECT
	/// destroys earlier item objects before it starts this coroutine.
	/// </summary>
	private System.Collections.IEnumerator CoroutineDisplayCannonball(N5Inven.Cannon inCannon)
	{
		int ballCount = 0;
		listListItemCannonball.Clear();

		System.Collections.Generic.List<N5Inven.CannonBall> listBall = inCannon.GetBallList();
		// Equipped balls come first, ordered by equipedSlot. Two unequipped balls compare equal,
		// and because List.Sort is unstable, their order is not guaranteed.
		listBall.Sort((left, right) =>
		{
			bool leftEquip = inCannon.IsEquiped(left);
			bool rightEquip = inCannon.IsEquiped(right);

			if (leftEquip != rightEquip)
			{
				return leftEquip == true ? -1 : 1;
			}
			else if (leftEquip == true)
			{
				return left.equipedSlot < right.equipedSlot ? -1 : 1;
			}

			return 0;	// 새시스템으로 인해 착용하지않은 대포알은 정렬필요 없음.
		});

		// Each item is created from the template under cannonBallContents, keeping its local
		// layout values because of the false argument. Items are paced 0.025 s of real time apart.
		foreach (N5Inven.CannonBall ball in listBall)
		{
			var cannonBall = GameObject.Instantiate(cannonBallTemplate);
			cannonBall.transform.SetParent(cannonBallContents.transform, false);
			N5UIListItemCannonball ballListItem = cannonBall.GetComponent<N5UIListItemCannonball>();
			cannonBall.SetActive(true);
			listListItemCannonball.Add(ballListItem);

			ballListItem.Initialize(inCannon, ball);

			ballCount++;

			float timeStart = UnityEngine.Time.realtimeSinceStartup;
			while (UnityEngine.Time.realtimeSinceStartup - timeStart < 0.025f)
			{
				yield return null;
			}
		}

		// Pads the list with empty items initialized with a null ball. Example: 3 owned balls and
		// a maximum of 8 give 3 filled and 5 empty items. If the owned count already reaches the
		// maximum, no padding is added.
		for (int aCount = ballCount; aCount < N5Config.Static.cannonCannonballHaveMax; aCount++)
		{
			var cannonBall = GameObject.Instantiate(cannonBallTemplate);
			cannonBall.transform.SetParent(cannonBallContents.transform, false);
			N5UIListItemCannonball ballListItem = cannonBall.GetComponent<N5UIListItemCannonball>();

			cannonBall.SetActive(true);
			listListItemCannonball.Add(ballListItem);

			ballListItem.Initialize(inCannon, null);

			float timeStart = UnityEngine.Time.realtimeSinceStartup;
			while (UnityEngine.Time.realtimeSinceStartup - timeStart < 0.025f)
			{
				yield return null;
			}
		}

		// The selected cannon's button pulses between scale 1 and 1.05 and becomes
		// non-interactable, so it cannot be reselected. Every other button loses any leftover
		// TweenScale, is reset to scale 1 and becomes clickable again.
		for (int i = 0; i < arrayButtonCannonSlot.Length; i++)
		{
			if (i == inCannon.cannonSlot)
			{
				var selectTween = TweenScale.Begin(arrayButtonCannonSlot[i].gameObject, 0.25f, UnityEngine.Vector3.one * 1.05f);
				selectTween.from = UnityEngine.Vector3.one;
				selectTween.style = UITweener.Style.PingPong;
				arrayButtonCannonSlot[i].interactable = false;
			}
			else
			{
				var aTween = arrayButtonCannonSlot[i].gameObject.GetComponent<TweenScale>();
				if (aTween != null)
				{
					aTween.transform.localScale = UnityEngine.Vector3.one;
					Destroy(aTween);
				}
				arrayButtonCannonSlot[i].interactable = true;
			}
		}

		yield return null;
	}

	/// <summary>
	/// Closes the buy popup and removes itself from the close callbacks, where
	/// ON_CLICK_CANNON_SELECT registered it when opening the popup.
	/// </summary>
	public void ON_CLICK_CANNON_BUY_CANCEL()
	{
		cannonBuyConfirm.SetActive(false);
		N5SceneManager.Static.UnregisterClose(ON_CLICK_CANNON_BUY_CANCEL);
	}

	public void ON_CLICK_CANNON_BUY_CONFIRM()
	{
		// The price is recomputed at confirm time from the current cannon count, the same way the
		// popup text was produced.
		int price = CalcCannonBuyPrice();

		// With too little gold, the popup stays open and only the gold store event is broadcast.
		if (N5Inven.Static.haveGold >= price)
		{
			// 여기서 실제로 포탑을 얻고 슬롯에다가 올려줌
			N5Inven.Static.haveGold -= price;
			// The new cannon goes into cannonRecentSelected, which is the empty slot whose click
			// opened this popup.
			N5Inven.Static.AddDefaultCannon(cannonRecentSelected);

			N5Application.Static.SaveGameRecent();
			N5Application.Static.Save();
			LsEventListener.Broadcast("EVENT_REFRESH_UI");

			// 갱신
			StopCoroutine("CoroutineCannonDisplay");
			StartCoroutine("CoroutineCannonDisplay");

			var gameData = N5Application.Static.saveData;
			// The upgrade guide follows the purchase guide. It is shown only after the purchase
			// guide has reached its count, and at most displayCannonUpgradeGuideCount times.
			if (rootGuideCannonUpgrade.activeSelf == false &&
				gameData.guideKnightManageCannonUpgrade < N5Config.Static.displayCannonUpgradeGuideCount &&
				gameData.guideKnightManageCannonPurchase >= N5Config.Static.displayCannonPurchaseGuideCount)
			{
				gameData.guideKnightManageCannonUpgrade++;
				rootGuideCannonUpgrade.SetActive(true);

				N5Application.Static.Save();
			}

			RefreshKnightManagePowerSection();

			// The popup closes and its close callback is removed only on a successful purchase.
			cannonBuyConfirm.SetActive(false);
			N5SceneManager.Static.UnregisterClose(ON_CLICK_CANNON_BUY_CANCEL);
		}
		else
		{
			LsEventListener.Broadcast("EVENT_OPEN_STORE_GOLD");
		}
	}

	/// <summary>
	/// Picks a price from arrayCannonArrangePrice by the number of cannons already owned, clamped
	/// to the last entry. Example: with a four-entry array, 0 owned cannons gives entry 0 and 6
	/// owned cannons gives entry 3.
	/// </summary>
	private int CalcCannonBuyPrice()
	{
		int count = N5Inven.Static.GetCannonList().Count;
		count = UnityEngine.Mathf.Clamp(count, 0, N5Config.Static.arrayCannonArrangePrice.Length - 1);

		return N5Config.Static.arrayCannonArrangePrice[count];
	}

	/// <summary>
	/// Handles a cannon slot button. Inputs are disabled while the current ball items are
	/// destroyed, then enabled again before the method returns. The display coroutine it starts
	/// later makes the selected slot non-interactable again.
	/// </summary>
	public void ON_CLICK_CANNON_SELECT(int inSlot)
	{
		cannonRecentSelected = inSlot;

		toggleKnightDisplayNormal.interactable = false;
		toggleKnightDisplaySpecial.interactable = false;
		toggleKnightDisplayCannon.interactable = false;

		foreach (UnityEngine.UI.Button button in arrayButtonCannonSlot)
		{
			button.interactable = false;
		}

		// An occupied slot shows its balls. An empty slot opens the buy popup and registers the
		// cancel handler as the close callback; both cancel and a successful confirm remove it
		// again.
		N5Inven.Cannon aCannon = N5Inven.Static.GetCannonFromSlot(cannonRecentSelected);
		foreach (N5UIListItemCannonball aItem in listListItemCannonball)
		{
			GameObject.Destroy(aItem.gameObject);
		}
		listListItemCannonball.Clear();

		if (aCannon != null)
		{
			StopCoroutine("CoroutineDisplayCannonball");
			StartCoroutine("CoroutineDisplayCannonball", aCannon);
		}
		else
		{
			int price = CalcCannonBuyPrice();

			cannonBuyConfirm.SetActive(true);
			N5SceneManager.Static.RegisterClose(ON_CLICK_CANNON_BUY_CANCEL);

			SetDigitWithScaling(price, textCannonBuyPrice);
		}

		toggleKnightDisplayNormal.interactable = true;
		toggleKnightDisplaySpecial.interactable = true;
		toggleKnightDisplayCannon.interactable = true;

		foreach (UnityEngine.UI.Button button in arrayButtonCannonSlot)
		{
			button.interactable = true;
		}
	}

	/// <summary>
	/// Builds the knight list under knightContents in four passes, adding every entry to
	/// dicListItemKnight by id: unowned specials already reachable at the princess level, owned
	/// knights, unowned specials coming soon or flagged new, and unowned normal knights from the
	/// table. IsDisplayByType filters every pass by the current mode. Only the first eight entries
	/// are paced 0.025 s of real time apart; the rest appear in the same frame.
	/// </summary>
	private System.Collections.IEnumerator CoroutineKnightDisplay()
	{
		bool cannotSell = true;
		int knightCount = this.GetTotalInKnightManager();

		// cannotSell is true when the combined non-special count in hand and in reserve is 1 or
		// less. It is passed to SetHave for owned entries.
		cannotSell = (knightCount <= 1);

		int aCount = 0;
		bool tipRemoveDisplay = false;

		int haveKnight = N5Inven.Static.GetHaveKnight();
		int haveKnightMax = N5Data.Static.GetMaxKnightLevelTable(N5Inven.Static.princessLevel);
		// Deleting is offered only in NORMAL mode, and only while more knights are held than the
		// maximum for the current princess level.
		this.buttonKnightManageDelete.interactable = (haveKnight > haveKnightMax && knightDisplay == KnightDisplay.NORMAL);
		tipKnightManageRemove.SetActive(false);

		textKnightDisplaySpecialNewArrive.gameObject.SetActive(false);

		// A 0.2 s real-time pause before the first entry is created.
		float timeStart = UnityEngine.Time.realtimeSinceStartup;
		while (UnityEngine.Time.realtimeSinceStartup - timeStart < 0.2f)
		{
			yield return null;
		}

		List<string> listKnightSpecial = N5Data.Static.GetKnightListFromType("sp");
		// Walks backward so RemoveAt does not shift entries that have not been visited yet. Owned
		// specials are dropped because pass two lists them.
		for (int i = listKnightSpecial.Count - 1; i >= 0; i--)
		{
			int knightID = int.Parse(listKnightSpecial[i]);
			if (listKnightHaveID.Contains(knightID) == true)
			{
				listKnightSpecial.RemoveAt(i);
			}
		}

		// Ids are compared as parsed integers, so "9" sorts before "10".
		listKnightSpecial.Sort((string left, string right) =>
		{
			if (int.Parse(left) < int.Parse(right))
				return -1;

			return 1;
		});

		foreach (string knightString in listKnightSpecial)
		{
			int knightID = int.Parse(knightString);

			bool displayInTable = N5Data.Static.GetDisplayLevelKnight(knightID) > 0;
			// The special "new" label turns on if any displayable, unowned special is newly
			// unlocked at the current level, even when the mode filter hides its entry.
			if (displayInTable && listKnightHaveID.Contains(knightID) == false && N5Data.Static.IsNewUnlockedSpecial(knightID, N5Inven.Static.princessLevel))
			{
				textKnightDisplaySpecialNewArrive.gameObject.SetActive(true);
			}

			// Pass one lists unowned specials whose required level has already been reached.
			if (displayInTable &&
				IsDisplayByType(knightDisplay, knightID) == true &&
				listKnightHaveID.Contains(knightID) == false &&
				N5Data.Static.GetReqLevelFromKnightTable(knightID) <= N5Inven.Static.princessLevel)
			{
				GameObject knight = GameObject.Instantiate(knightTemplateSpecial);
				knight.transform.SetParent(knightContents.transform, false);
				N5UIListItemKnight aListitemKnight = knight.GetComponent<N5UIListItemKnight>();

				bool levelOverKnight = (N5Inven.Static.princessLevel >= N5Data.Static.GetReqLevelFromKnightTable(knightID));
				bool levelOverKnight2 = (N5Inven.Static.princessLevel >= N5Data.Static.GetReqLevelFromKnightTable2(knightID));

				bool priceTypeGold = N5Data.Static.GetPriceTypeGoldFromKnightTable(knightID) == 0;
				// The gem price is shown until the second required level is reached, then the gold
				// price. Below the first required level, the text becomes "LV." plus that level
				// instead, for example "LV.12" at princess level 10.
				long buyPrice = levelOverKnight2 == false ? N5Data.Static.GetPriceGemFromKnightTable(knightID) : N5Data.Static.GetPriceGoldFromKnightTable(knightID);

				string textDisplay = null;
				SetDigitWithScaling(buyPrice, out textDisplay);

				string textDisplaySell = null;
				SetDigitWithScaling(N5Data.Static.GetSellPriceGoldFromKnightTable(knightID), out textDisplaySell);

				textDisplay = (levelOverKnight == false ? "LV." + N5Data.Static.GetReqLevelFromKnightTable(knightID) : textDisplay);

				aListitemKnight.Initialize(knightID, this, false, levelOverKnight, levelOverKnight2, textDisplay, textDisplaySell);
				aListitemKnight.SetEnableBuy(levelOverKnight);
				knight.SetActive(true);

				if (N5Data.Static.IsNewUnlockedSpecial(knightID, N5Inven.Static.princessLevel) == true)
				{
					aListitemKnight.SetNewArrived();
				}

				if (N5Data.Static.IsNewArriveKnight(knightID) == true)
				{
					aListitemKnight.SetNewText();
				}

				dicListItemKnight.Add(knightID, aListitemKnight);
				// Only the first eight entries created across all passes wait; later ones skip the
				// pause.
				if (aCount < 8)
				{
					timeStart = UnityEngine.Time.realtimeSinceStartup;
					while (UnityEngine.Time.realtimeSinceStartup - timeStart < 0.025f)
					{
						yield return null;
					}
				}
				aCount++;
			}
		}

		// In NORMAL mode the owned list is sorted again by ascending power. Among equal powers,
		// the knight held in greater number comes first: two power-20 ids held twice and once put
		// the twice-held id first.
		if (knightDisplay == KnightDisplay.NORMAL)
		{
			listKnightHaveID.Sort((int leftId, int rightId) =>
			{
				if (dicKnightHaveID.ContainsKey(leftId) == false || dicKnightHaveID.ContainsKey(rightId) == false)
				{
					return 0;
				}

				int power = N5Data.Static.GetPowerFromKnightTable(leftId) - N5Data.Static.GetPowerFromKnightTable(rightId);
				if (power == 0)
				{
					return dicKnightHaveID[rightId] - dicKnightHaveID[leftId];
				}

				return power;
			});
		}
		foreach (int knightID in listKnightHaveID)
		{
			// Pass two lists owned knights of the current mode; specials use the special template.
			if (IsDisplayByType(knightDisplay, knightID) == false)
				continue;

			bool isSpecial = N5Data.Static.IsTypeFromKnightTable("sp", knightID);
			GameObject knight = GameObject.Instantiate(isSpecial == false ? knightTemplate : knightTemplateSpecial);
			knight.transform.SetParent(knightContents.transform, false);
			N5UIListItemKnight aListitemKnight = knight.GetComponent<N5UIListItemKnight>();
			if (aListitemKnight != null)
			{
				bool isNewArrive = listNewKnightId.Contains(knightID);

				bool levelOverKnight = (N5Inven.Static.princessLevel >= N5Data.Static.GetReqLevelFromKnightTable(knightID));
				bool levelOverKnight2 = (N5Inven.Static.princessLevel >= N5Data.Static.GetReqLevelFromKnightTable2(knightID));

				bool priceTypeGold = N5Data.Static.GetPriceTypeGoldFromKnightTable(knightID) == 0;
				long buyPrice = levelOverKnight2 == false ? N5Data.Static.GetPriceGemFromKnightTable(knightID) : N5Data.Static.GetPriceGoldFromKnightTable(knightID);

				string textDisplay = null;
				SetDigitWithScaling(buyPrice, out textDisplay);

				string textDisplaySell = null;
				SetDigitWithScaling(N5Data.Static.GetSellPriceGoldFromKnightTable(knightID), out textDisplaySell);

				textDisplay = (levelOverKnight == false ? "LV." + N5Data.Static.GetReqLevelFromKnightTable(knightID) : textDisplay);

				aListitemKnight.Initialize(knightID, this, isNewArrive, levelOverKnight, levelOverKnight2, textDisplay, textDisplaySell);

				// Both counts default to 0, although every listed id already has entries in both
				// dictionaries from the counting step.
				int haveInKnightManager = dicKnightHaveID.ContainsKey(knightID) == true ? dicKnightHaveID[knightID] : 0;
				int reserveInKnightManager = dicKnightHaveIDReserve.ContainsKey(knightID) == true ? dicKnightHaveIDReserve[knightID] : 0;

				aListitemKnight.SetHave(haveInKnightManager, reserveInKnightManager, cannotSell);
				aListitemKnight.SetEnableBuy(levelOverKnight);
				// Owned specials cannot be bought again but show the upgrade control.
				if (isSpecial == true)
				{
					aListitemKnight.SetDeactiveBuy();
					aListitemKnight.SetActiveUpgrade(true);
				}

				dicListItemKnight.Add(knightID, aListitemKnight);

				// The removal tip is shown at most once per build, on the first owned entry that
				// meets either condition. One is that new knights arrived while the tip counter is
				// below 1; the other is that more knights are held than the maximum.
				bool knightTip = (N5Application.Static.saveData.tipKnightManageDisplay < 1 && listNewKnightId.Count > 0);
				if (tipRemoveDisplay == false)
				{
					if (knightTip == true || haveKnight > haveKnightMax)
					{
						tipRemoveDisplay = true;
						N5Application.Static.Save();
						tipKnightManageRemove.SetActive(true);
					}
				}
			}

			// The object is activated even without a list item component, and it still counts
			// toward aCount.
			knight.SetActive(true);

			if (aCount < 8)
			{
				timeStart = UnityEngine.Time.realtimeSinceStartup;
				while (UnityEngine.Time.realtimeSinceStartup - timeStart < 0.025f)
				{
					yield return null;
				}
			}
			aCount++;
		}

		foreach (string knightString in listKnightSpecial)
		{
			int knightID = int.Parse(knightString);

			bool displayInTable = N5Data.Static.GetDisplayLevelKnight(knightID) > 0;
			if (displayInTable && listKnightHaveID.Contains(knightID) == false && N5Data.Static.IsNewUnlockedSpecial(knightID, N5Inven.Static.princessLevel)) {
				textKnightDisplaySpecialNewArrive.gameObject.SetActive(true);
			}

			// Pass three skips ids already placed, so a special listed in pass one is not added
			// twice and Add on dicListItemKnight cannot throw.
			bool display = displayInTable && IsDisplayByType(knightDisplay, knightID) == true && !dicListItemKnight.ContainsKey(knightID);

			// The required level must be 1 to 15 levels above the princess level; at level 10 that
			// means 11 through 25. A knight flagged as newly arrived qualifies regardless of
			// level.
			bool reqLevel = N5Data.Static.GetReqLevelFromKnightTable(knightID) > N5Inven.Static.princessLevel && N5Data.Static.GetReqLevelFromKnightTable(knightID) < N5Inven.Static.princessLevel + 16;
			reqLevel = reqLevel || N5Data.Static.IsNewArriveKnight(knightID);

			if (display && !listKnightHaveID.Contains(knightID) && reqLevel)
			{
				GameObject knight = GameObject.Instantiate(knightTemplateSpecial);
				knight.transform.SetParent(knightContents.transform, false);
				N5UIListItemKnight aListitemKnight = knight.GetComponent<N5UIListItemKnight>();

				bool levelOverKnight = (N5Inven.Static.princessLevel >= N5Data.Static.GetReqLevelFromKnightTable(knightID));
				bool levelOverKnight2 = (N5Inven.Static.princessLevel >= N5Data.Static.GetReqLevelFromKnightTable2(knightID));

				bool priceTypeGold = N5Data.Static.GetPriceTypeGoldFromKnightTable(knightID) == 0;
				long buyPrice = levelOverKnight2 == false ? N5Data.Static.GetPriceGemFromKnightTable(knightID) : N5Data.Static.GetPriceGoldFromKnightTable(knightID);

				string textDisplay = null;
				SetDigitWithScaling(buyPrice, out textDisplay);

				string textDisplaySell = null;
				SetDigitWithScaling(N5Data.Static.GetSellPriceGoldFromKnightTable(knightID), out textDisplaySell);

				textDisplay = (levelOverKnight == false ? "LV." + N5Data.Static.GetReqLevelFromKnightTable(knightID) : textDisplay);

				aListitemKnight.Initialize(knightID, this, false, levelOverKnight, levelOverKnight2, textDisplay, textDisplaySell);
				aListitemKnight.SetEnableBuy(levelOverKnight);
				knight.SetActive(true);

				if (N5Data.Static.IsNewUnlockedSpecial(knightID, N5Inven.Static.princessLevel) == true)
				{
					aListitemKnight.SetNewArrived();
				}

				if (N5Data.Static.IsNewArriveKnight(knightID) == true)
				{
					aListitemKnight.SetNewText();
				}

				dicListItemKnight.Add(knightID, aListitemKnight);
				if (aCount < 8)
				{
					timeStart = UnityEngine.Time.realtimeSinceStartup;
					while (UnityEngine.Time.realtimeSinceStartup - timeStart < 0.025f)
					{
						yield return null;
					}
				}
				aCount++;
			}
		}

		// Holds the number of entries created by the first three passes, before unowned normal
		// knights are appended.
		knightStrongestOnManage = aCount;

		// Pass four walks every table key in ascending numeric order.
		List<string> listKeyColumn = N5Data.Static.GetKeyColumnListFromKnightTable();
		listKeyColumn.Sort((string left, string right) =>
		{
			if (int.Parse(left) < int.Parse(right))
				return -1;

			return 1;
		});

		foreach (string columnString in listKeyColumn)
		{
			int knightID = int.Parse(columnString);

			bool displayInTable = N5Data.Static.GetDisplayLevelKnight(knightID) > 0;

			// Ids 99999 and the configured default knight are never listed. Owned ids and specials
			// were handled by earlier passes.
			bool display = displayInTable && IsDisplayByType(knightDisplay, knightID) == true && knightID != 99999 && knightID != N5Config.Static.defaultKnightId;
			display = display && !listKnightHaveID.Contains(knightID);
			display = display && !N5Data.Static.IsTypeFromKnightTable("sp", knightID);

			if (display == true)
			{
				GameObject knight = GameObject.Instantiate(knightTemplate);
				knight.transform.SetParent(knightContents.transform, false);
				N5UIListItemKnight aListitemKnight = knight.GetComponent<N5UIListItemKnight>();

				bool levelOverKnight = (N5Inven.Static.princessLevel >= N5Data.Static.GetReqLevelFromKnightTable(knightID));
				bool levelOverKnight2 = (N5Inven.Static.princessLevel >= N5Data.Static.GetReqLevelFromKnightTable2(knightID));

				bool priceTypeGold = N5Data.Static.GetPriceTypeGoldFromKnightTable(knightID) == 0;
				long buyPrice = levelOverKnight2 == false ? N5Data.Static.GetPriceGemFromKnightTable(knightID) : N5Data.Static.GetPriceGoldFromKnightTable(knightID);

				string textDisplay = null;
				SetDigitWithScaling(buyPrice, out textDisplay);

				string textDisplaySell = null;
				SetDigitWithScaling(N5Data.Static.GetSellPriceGoldFromKnightTable(knightID), out textDisplaySell);

				textDisplay = (levelOverKnight == false ? "LV." + N5Data.Static.GetReqLevelFromKnightTable(knightID) : textDisplay);

				if (aListitemKnight != null)
				{
					aListitemKnight.Initialize(knightID, this, false, levelOverKnight, levelOverKnight2, textDisplay, textDisplaySell);
					aListitemKnight.SetHave(0, 0, false);
					aListitemKnight.SetEnableBuy(levelOverKnight);

					// A newly arrived normal knight also turns on the normal-mode "new" label,
					// once.
					if (N5Data.Static.IsNewArriveKnight(knightID) == true)
					{
						aListitemKnight.SetNewText();

						if (textKnightDisplayNormalNewArrive.gameObject.activeSelf == false)
						{
							textKnightDisplayNormalNewArrive.gameObject.SetActive(true);
						}
					}
					dicListItemKnight.Add(knightID, aListitemKnight);
				}


				knight.SetActive(true);
				if (aCount < 8)
				{
					timeStart = UnityEngine.Time.realtimeSinceStartup;
					while (UnityEngine.Time.realtimeSinceStartup - timeStart < 0.025f)
					{
						yield return null;
					}
				}
				aCount++;
			}
		}

		yield return null;
	}

	/// <summary>
	/// Sums non-special counts in hand and in reserve; specials never count. Example: hand {3:2,
	/// 7:1} and reserve {7:1}, all non-special, give 4.
	/// </summary>
	private int GetTotalInKnightManager()
	{
		int result = 0;
		foreach (int key in dicKnightHaveID.Keys)
		{
			bool isSpecial = N5Data.Static.IsTypeFromKnightTable("sp", key);
			if (isSpecial == false)
			{
				result += dicKnightHaveID[key];
			}
		}

		foreach (int key in dicKnightHaveIDReserve.Keys)
		{
			bool isSpecial = N5Data.Static.IsTypeFromKnightTable("sp", key);
			if (isSpecial == false)
			{
				result += dicKnightHaveIDReserve[key];
			}
		}

		return result;
	}

	/// <summary>
	/// The same sum, taken over the reserve dictionary alone.
	/// </summary>
	private int GetReserveKnightInKnightManager()
	{
		int result = 0;
		foreach (int key in dicKnightHaveIDReserve.Keys)
		{
			bool isSpecial = N5Data.Static.IsTypeFromKnightTable("sp", key);
			if (isSpecial == false)
			{
				result += dicKnightHaveIDReserve[key];
			}
		}

		return result;
	}

	/// <summary>
	/// Picks a knight id to sell, or returns -1 when either hand or reserve has no knight with a
	/// positive count. Both lists are sorted non-specials first, then by ascending power. Index 0
	/// is the weakest non-special; the last index is the strongest, or a special if any exist.
	/// </summary>
	private int GetKnightIdForSell()
	{
		int resultKnightId = -1;
		List<int> listHaveIds = new List<int>();
		List<int> listReserveIds = new List<int>();

		foreach (int key in dicKnightHaveID.Keys)
		{
			if (dicKnightHaveID[key] > 0)
			{
				listHaveIds.Add(key);
			}
		}

		foreach (int key in dicKnightHaveIDReserve.Keys)
		{
			if (dicKnightHaveIDReserve[key] > 0)
			{
				listReserveIds.Add(key);
			}
		}

		listHaveIds.Sort((int leftId, int rightId) =>
		{
			bool leftSp = N5Data.Static.IsTypeFromKnightTable("sp", leftId);
			bool rightSp = N5Data.Static.IsTypeFromKnightTable("sp", rightId);
			if (leftSp != rightSp)
				return leftSp == true ? 1 : -1;

			if (N5Data.Static.GetPowerFromKnightTable(leftId) == N5Data.Static.GetPowerFromKnightTable(rightId))
				return 0;

			if (N5Data.Static.GetPowerFromKnightTable(leftId) < N5Data.Static.GetPowerFromKnightTable(rightId))
				return -1;

			return 1;
		});

		listReserveIds.Sort((int leftId, int rightId) =>
		{
			bool leftSp = N5Data.Static.IsTypeFromKnightTable("sp", leftId);
			bool rightSp = N5Data.Static.IsTypeFromKnightTable("sp", rightId);
			if (leftSp != rightSp)
				return leftSp == true ? 1 : -1;

			if (N5Data.Static.GetPowerFromKnightTable(leftId) == N5Data.Static.GetPowerFromKnightTable(rightId))
				return 0;

			if (N5Data.Static.GetPowerFromKnightTable(leftId) < N5Data.Static.GetPowerFromKnightTable(rightId))
				return -1;

			return 1;
		});

		// Compares the reserve's last entry with the hand's first. If that reserve knight is
		// stronger, the weakest hand knight is returned; otherwise the weakest reserve knight.
		// Example: hand powers [10, 20] and reserve [5, 15] return the hand id of power 10, while
		// reserve [5, 8] returns the reserve id of power 5.
		if (listHaveIds.Count > 0 && listReserveIds.Count > 0)
		{
			int strongestHaveKnight = N5Data.Static.GetPowerFromKnightTable(listHaveIds[0]);
			if (N5Data.Static.GetPowerFromKnightTable(listReserveIds[listReserveIds.Count - 1]) > strongestHaveKnight)
			{
				resultKnightId = listHaveIds[0];
			}
			else
			{
				resultKnightId = listReserveIds[0];
			}
		}

		return resultKnightId;
	}

	/// <summary>
	/// Handles the knight gacha button. Gems are only checked here; the cost is deducted later,
	/// inside CoroutineKnightGC.
	/// </summary>
	public void ON_CLICK_KNIGHT_GC()
	{
		// Without enough gems, the panel is confirmed, the gem store opens, needGobackStore is
		// set, and no draw starts.
		if (N5Inven.Static.haveGem < N5Config.Static.knightGCCost)
		{
			ON_CLICK_KNIGHT_CONFIRM();
			ON_CLICK_STORE_GEM();
			this.needGobackStore = true;
			return;
		}
		else
		{
			StopCoroutine("CoroutineKnightGC");
			StartCoroutine("CoroutineKnightGC");

			// The analytics event is sent only when a config is loaded.
			if (N5Data.Static.GetConfig() != null)
			{
				string eventName = "gc_knight";
				Dictionary<string, object> data = new Dictionary<string, object>();
				data.Add("version", 1);
				UnityEngine.Analytics.Analytics.CustomEvent(eventName, data);
			}
		}
	}


	/// <summary>
	/// Plays the draw. After 1.45 s of real time the end animation shows, a knight id is drawn and
	/// added to the manager, and the gem cost is removed. The power then stays hidden as "?" for 1
	/// s before it is revealed.
	/// </summary>
	private System.Collections.IEnumerator CoroutineKnightGC()
	{
		// ESC is blocked during the opening animation and released once the result exists. At that
		// point the result confirm becomes the close callback.
		N5SceneManager.Static.protectESC = true;

		LsEventListener.Broadcast("EVENT_STOP_SOUND_BGM", SOUND_BGM.BGM_1);

		rootGC.SetActive(true);
		animGCStart.gameObject.SetActive(true);

		float timeStart = UnityEngine.Time.realtimeSinceStartup;
		while (UnityEngine.Time.realtimeSinceStartup - timeStart < 1.45f)
		{
			yield return null;
		}

		animGCEnd.gameObject.SetActive(true);

		int resultId = N5Data.Static.ThrowKnightGC();
		this.AddKnightInKnightManager(resultId);

		N5Inven.Static.haveGem -= N5Config.Static.knightGCCost;
		// The icon is loaded from Resources under Sprites/knight/, using the icon name from the
		// knight table.
		UnityEngine.Sprite sprite = UnityEngine.Resources.Load<UnityEngine.Sprite>("Sprites/knight/" + N5Data.Static.GetIconFromKnightTable(resultId));
		imageGCKnight.sprite = sprite;
		this.kinghtGetRecentID = resultId;

		N5SceneManager.Static.protectESC = false;
		N5SceneManager.Static.RegisterClose(this.ON_CLICK_KNIGHT_GC_CONFIRM);

		textGCKnightPower.text = "?";
		timeStart = UnityEngine.Time.realtimeSinceStartup;
		while (UnityEngine.Time.realtimeSinceStartup - timeStart < 1.0f)
		{
			yield return null;
		}

		int knightPower = N5Data.Static.GetPowerFromKnightTable(resultId);
		textGCKnightPower.text = knightPower.ToString();
		// A power of 30 or more plays the success sound; anything lower plays the fail sound.
		if (knightPower >= 30)
		{
			LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.GACHA_SUCCESS);
		}
		else
		{
			LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.GACHA_FAIL);
		}
		PlayEffectTextScaleByNGUITween(UnityEngine.Vector3.one, textGCKnightPower, 1.75f, 0f);
	}
}
