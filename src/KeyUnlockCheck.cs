/*
 * Hides its GameObject when MetaGame reports the special level keyLevelToUnlock as unlocked,
 * checking on Awake and again on every enable.
 */
using UnityEngine;

public class KeyUnlockCheck : MonoBehaviour
{
    public int keyLevelToUnlock;   // the number key 

    void Awake()
    {
        if (MetaGame.IsSpecialLevelUnlocked(keyLevelToUnlock))
        {
            this.gameObject.SetActive(false);
        }
    }

    void OnEnable()
    {
        if (MetaGame.IsSpecialLevelUnlocked(keyLevelToUnlock))
        {
            this.gameObject.SetActive(false);
        }
    }
}
