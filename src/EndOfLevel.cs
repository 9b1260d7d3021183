/*
 * Ends the level once, on the first trigger entry. It records stats and progress, then either
 * plays the scene's outro movie or starts the squid's outro and shows the win screen after a
 * delay. Ending, input removal and camera freeze can each be switched off by the public flags.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using HashTable = System.Collections.Hashtable;

using Gameplay;
using FenvaVel.Unity;

///   End of level (or endless episode) handler
public class EndOfLevel : MonoBehaviour {
  public float EndDelay = 2f;
  public bool ActuallyEndLevel = true;
  public bool FreezeCamera = true;
  public bool RemoveUserInput = true;

  float m_endLevelTime;
  bool  m_levelEnded;
  
  void Start() {
    m_endLevelTime = -1f;
  }

  void OnTriggerEnter(Collider coll) {
    // Any collider sets this off, and the flag keeps later entries from ending the level again.
    if (m_levelEnded) {
      return;
    }
    m_levelEnded = true;
    var outro = FindObjectOfType(typeof(OutroMovie)) as OutroMovie;

    if (ActuallyEndLevel == true) {
      ShowEndLevelStats();

      // An OutroMovie in the scene marks the final level. When it finishes it calls OutroFinished,
      // which shows the win screen at once and resumes the music.
      if (outro != null) {
        Debug.Log("OutroMovie found, final level, play outro");
        outro.StartAnimSequence(3.5f, OutroFinished, false);
      } else {
        Debug.Log("OutroMovie not found, not final level");
        FunGame.player.GetComponent<SquidStats>().StartOutro();
        StartCoroutine(DelayEndScreen(EndDelay));
      }
    }
    
    if (RemoveUserInput == true) {
      // The same outro check decides whether input is removed for the end of the whole game or
      // only for the end of the level.
      if (outro != null) {
        FunGame.player.GetComponent<SquidMove>().EndOfGame();
      } else {
        FunGame.player.GetComponent<SquidMove>().EndOfLevel();
      }
    }

    if (FreezeCamera == true) {
      Camera.main.GetComponent<LookAtTarget>().Freeze();
    }
  }

  public void OutroFinished() {
    StartCoroutine(DelayEndScreen(0f, true));
  }

  public void ShowEndLevelStats() {
    var gameStats = GameObjUtil.GetComponent<GameStats>("Gameplay");
    gameStats.EndLevel();
    var regenScript = FunGame.player.GetComponent<RegenerateHealth>();
    if (regenScript) {
      regenScript.HitEndOfLevel();
      regenScript.enabled = false;
    }
    
    FunGame.progressStorage.UpdateToStorage();
  }

  IEnumerator DelayEndScreen(float wait, bool resumeMusic = false) {
    yield return new WaitForSeconds(wait);

    GameGUI.Win();

    if (resumeMusic) {
      MusicMan musicMan = GameObjUtil.GetComponent<MusicMan>("Music");
      musicMan.Current.Resume();
    }
  }
}
