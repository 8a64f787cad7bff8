/*
 * Runs the four-box difficulty selection screen. Start builds the localized names and looks up the
 * boxes by object name, both in Easy, Medium, Hard, Extreme order, so index i names the same
 * difficulty in both arrays and in worldsData. Start must have run before show. show fills every
 * box with its name, star total, finished mark and lock, then slides the boxes in one by one; hide
 * slides them out in reverse order.
 */
using UnityEngine;
using System.Collections;

public class DifficultyLevelScreenScript : MonoBehaviour {
	private string[] difficultyLevelsNames;
	private DifficultyLevelBoxScript[] difficultyLevelBoxes;

	public DifficultyLevelScreenScript() {
	}
	
	// Use this for initialization
	void Start () {
		difficultyLevelsNames = new string[] {LangScript.getString("easy"), LangScript.getString("medium"),
			LangScript.getString("hard"), LangScript.getString("extreme")};

		DifficultyLevelBoxScript difficultyLevelEasyBox = GameObject.Find("DifficultyLevelBoxEasy").GetComponent<DifficultyLevelBoxScript>();		
		DifficultyLevelBoxScript difficultyLevelMediumBox = GameObject.Find("DifficultyLevelBoxMedium").GetComponent<DifficultyLevelBoxScript>();	
		DifficultyLevelBoxScript difficultyLevelHardBox = GameObject.Find("DifficultyLevelBoxHard").GetComponent<DifficultyLevelBoxScript>();
		DifficultyLevelBoxScript difficultyLevelExtremeBox = GameObject.Find("DifficultyLevelBoxExtreme").GetComponent<DifficultyLevelBoxScript>();	
		 
		difficultyLevelBoxes = new DifficultyLevelBoxScript[]{difficultyLevelEasyBox,
			difficultyLevelMediumBox,difficultyLevelHardBox,difficultyLevelExtremeBox}; 
	}
	
	// Update is called once per frame
	void Update () {		
	}

	public void show() {		
		for(int i=0; i<4; ++i) {			

			int totalStars = 0;
			// Sums the stars of the six entries under difficulty i, shown against the fixed total
			// of 162.
			for(int j=0; j<6; ++j) {
				totalStars += GameData.playerData.worldsData[i][j].getNumOfStars();
			}

			difficultyLevelBoxes[i].setDifficultyLevelText(difficultyLevelsNames[i]);
			difficultyLevelBoxes[i].setStarsText(totalStars + "/162");

			bool levelFinished = GameData.HasUserFinishedThisWorld(i, 5);

			difficultyLevelBoxes[i].showVMark(levelFinished);
		}

		// Easy is never locked. Each later difficulty unlocks when level 8 of entry 5 under the
		// previous difficulty is finished, or when the billing manager records its purchase.
		difficultyLevelBoxes[0].showLock(false);

		bool lock1 = true;
		if(GameData.playerData.worldsData[0][5].levels[8].finished) {
			lock1 = false;
		}
		else if(BillingManager.instance.hasUserBoughtMediumLevel) {
			lock1 = false;
		}
		difficultyLevelBoxes[1].showLock(lock1);

		bool lock2 = true;	
		if(GameData.playerData.worldsData[1][5].levels[8].finished) {
			lock2 = false;
		}
		else if(BillingManager.instance.hasUserBoughtHardLevel) {
			lock2 = false;
		}
		difficultyLevelBoxes[2].showLock(lock2);

		bool lock3 = true;	
		if(GameData.playerData.worldsData[2][5].levels[8].finished) {
			lock3 = false;
		}
		else if(BillingManager.instance.hasUserBoughtExtremeLevel) {
			lock3 = false;
		}
		difficultyLevelBoxes[3].showLock(lock3);

		StartCoroutine(showButtons());
	}

	IEnumerator showButtons() {		
		// Extreme starts first at the lowest slot and Easy last at the highest, 0.1 s apart; slots
		// -1.5 to 1.5 spread the four boxes evenly around height zero.
		difficultyLevelBoxes[3].show(-1.5f);
		yield return new WaitForSeconds(0.1f);
		difficultyLevelBoxes[2].show(-0.5f);
		yield return new WaitForSeconds(0.1f);
		difficultyLevelBoxes[1].show(0.5f);
		yield return new WaitForSeconds(0.1f);
		difficultyLevelBoxes[0].show(1.5f);
	}

	public void hide() {
		StartCoroutine(hideButtons());
	}

	IEnumerator hideButtons() {		
		// Easy leaves first, so the boxes exit in the opposite order to how they entered.
		difficultyLevelBoxes[0].hide();
		yield return new WaitForSeconds(0.1f);
		difficultyLevelBoxes[1].hide();
		yield return new WaitForSeconds(0.1f);
		difficultyLevelBoxes[2].hide();
		yield return new WaitForSeconds(0.1f);
		difficultyLevelBoxes[3].hide();
	}
}
