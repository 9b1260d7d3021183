/*
 * Loads the tip file for the current language, keeps lines longer than five characters, and shows
 * one tip on this object's SpriteText. Two PlayerPrefs keys carry the choice across runs: a count
 * of tips shown and a dash-separated list of the tip indices seen so far.
 */
using UnityEngine;
using System.Collections.Generic;

public class SquidTipHandler : MonoBehaviour {
	
	TextAsset squidTipFile;
	List<string> tipList;
	
	void Start () {
		squidTipFile = (TextAsset) Resources.Load("Brinerex/SquidTips_" + LocalizationManager.Instance.CurrentLanguage.ToString(), typeof(TextAsset));
		tipList = new List<string>();
		
		string[] lines = squidTipFile.text.Split("\n"[0]);
		
		
		for(int i = 0; i < lines.Length; i++) {
			if(lines[i].Length > 5) {
				tipList.Add(lines[i]);
			}
		}
		
		string sTip = GetSquidTip();
		SpriteText text = GetComponent<SpriteText>();
		text.Text = sTip;
	}
	
	string GetSquidTip() {
		int numTips = PlayerPrefs.GetInt("numSquidTipsSeen");
		string tipsSeenString = PlayerPrefs.GetString("tipsSeenThisRound", string.Empty);
		
		List<string> tipsSeen = new List<string>(tipsSeenString.Split("-"[0]));
		List<int> tipsNotSeenYet = new List<int>();
		
		for(int i = 0; i < tipList.Count; i++) {
			if(!tipsSeen.Contains(i.ToString())) tipsNotSeenYet.Add(i);
		}
		
		if(tipsNotSeenYet.Count == 0) {
			//all tips have been seen, reset them and move along
			tipsSeenString = string.Empty;
			for(int i = 0; i < tipList.Count; i++) tipsNotSeenYet.Add(i);
		}
		
		PlayerPrefs.SetInt("numSquidTipsSeen", ++numTips);
		
		int tipIndex;
		// The count is incremented first, so the first six calls show indices 0 to 5 in order;
		// after that a random unseen index is picked, e.g. with four tips and "0-2" seen, 1 or 3.
		if(numTips <= 6) {
			//tutorial tips, these always show up in the same order
			tipIndex = numTips - 1;
		}
		else {
			//anything new is showed randomly
			tipIndex = tipsNotSeenYet[Random.Range(0, tipsNotSeenYet.Count)];
		}
		
		// Indices are joined with dashes, so "3" becomes "3-7".
		if(tipsSeenString.Length > 0) {
			tipsSeenString += "-" + tipIndex;
		}
		else {
			tipsSeenString += tipIndex;
		}
		
		PlayerPrefs.SetString("tipsSeenThisRound", tipsSeenString);
		
		return tipList[tipIndex];
	}
}
