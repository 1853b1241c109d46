/*
 * Tracks experience: per-level XP costs load from the XPlimits resource at Start, and methods
 * convert between total XP, level and progress inside a level, with levels past the table costing
 * twice its last entry. Earned XP is computed per game into xpToAdd, shown by UIManager's popup,
 * then added to the saved user, after which skin items refresh.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;


public class XpManager : MonoBehaviour {
	TextAsset xpLimitsAsset;
	string[] xpLimitsArray;
	public List<int> xpLevelLimits;
	public int userXP = 0;
	public int xpToAdd;
	public static XpManager instance;
	public List<Sprite> xpCharactersSprites = new List<Sprite>();
	int newSkinId = -1;
	public bool appOpening = true;

	void Awake() {
		if(instance == null) {
			instance = this;
		}
	}

	// Use this for initialization
	void Start () {
		// Each line must parse as one integer, the XP that level costs rather than a running
		// total.
		xpLimitsAsset = (TextAsset)Resources.Load("XPlimits");
		xpLimitsArray = xpLimitsAsset.text.Split('\n');

		for(int i = 0; i < xpLimitsArray.Length; i++) {
			xpLevelLimits.Add(int.Parse(xpLimitsArray[i]));
		}

	}
	

	public int GetLevelFromXp(int xp) {
		int xpLimit = 0;
		int limitCount = xpLevelLimits.Count;

		// Example with limits 100, 200: xp 250 gives running sums 100 then 300, so level 1.
		for(int i = 0; i < limitCount; i++) {
			xpLimit += xpLevelLimits[i];
			if(xpLimit > xp) {
				return i;
			}
		}

		int level = limitCount - 1;

		// Past the table, xp 350 adds 400 to 300 once and returns 2, matching GetXpFromLevel(2) =
		// 300.
		while(xpLimit <= xp) {
			xpLimit += xpLevelLimits[limitCount - 1] * 2;
			level ++;
		}

		return level;
	}

	public int GetXpFromLevel(int level) {

		int xp = 0;

		for(int i = 0; i < level; i++) {
			if(i < xpLevelLimits.Count) {
				xp += xpLevelLimits[i];
			}
			else {
				xp += xpLevelLimits[xpLevelLimits.Count - 1] * 2;
			}
		}

		return xp;
	}

	public int GetXpAmountOfLevel(int xp) {
		int level = GetLevelFromXp(xp);
		if(level < xpLevelLimits.Count) {
			return xpLevelLimits[level];
		}
		return xpLevelLimits[xpLevelLimits.Count - 1] * 2;
	}

	public int GetUserXpInLevel(int xp) {
		int level = GetLevelFromXp(xp);
		int fromXp = GetXpFromLevel(level);
		return xp - fromXp;
	}

	public void CalculateEarnedXp(int score, bool isWiner) {
		newSkinId = -1;
		xpToAdd = 0;
		// Example: score 10 at level 2 as a winner gives 50 + 8 + 50 + 10 = 118.
		xpToAdd += score * 5 + 4 * GetLevelFromXp(userXP);
		if(isWiner) {
			xpToAdd += 50 + 5 * GetLevelFromXp(userXP);
		}
	}

	public void RefreshUserXp() {
		// The first call only sets skin states and progress; later calls show the popup when XP
		// was earned.
		if(appOpening) {
			appOpening = false;
			SetSkinItems();
			UIManager.instance.SetXpProgress();
		}
		else {
			if(xpToAdd > 0) {
				UIManager.instance.ShowEarnedXpPopUp(xpToAdd);
			}
		}

	}

	public void SetUserXpAfterPopUp() {
		UIManager.instance.User.xp += xpToAdd;
		UIManager.instance.SaveUserINF();
		SetSkinItems();
	}

	public void SetActiveToCancel(int newIndex) {
		for(int i = 0; i < UIManager.instance.xpCharacters.Count; i ++) {
			if(i != newIndex && UIManager.instance.xpCharacters[i].itemState == SkinItemState.cancel) {
				UIManager.instance.xpCharacters[i].SetAsUse();
			}
		}
	}

	public void SetSkinItems() {
		for(int i = 0; i < UIManager.instance.xpCharacters.Count; i ++) {
			UIManager.instance.xpCharacters[i].SetItemState();
		}
	}

	

}
