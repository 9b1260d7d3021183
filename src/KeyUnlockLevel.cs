/*
 * Hides itself on Awake if its special level is already unlocked. When a Player-tagged collider
 * enters its trigger, it plays its sound and any particles, deactivates, records the unlock in
 * isUnlocked and shows GameFlow's unlock dialog if one exists.
 */
using UnityEngine;

public class KeyUnlockLevel : MonoBehaviour
{
    /// <summary>
    /// Each Awake overwrites this, so the instance loaded last is the one referenced.
    /// </summary>
    public static KeyUnlockLevel instance;
    public int keyLevelToUnlock;   // the number key 
    private bool isUnlocked;
    public AudioSource audioSrc;

    public ParticleSystem openParticles;

    void Awake()
    {
        instance = this;
        this.isUnlocked = false;
        if (MetaGame.IsSpecialLevelUnlocked(keyLevelToUnlock))
        {
            this.gameObject.SetActive(false);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // only disappears IF its player that touches it
        if (other.CompareTag("Player"))
        {
            audioSrc.Play();
            if (openParticles != null)
            {
                openParticles.Play();
            }
            // The rest of the handler still runs after deactivation; isUnlocked is only local
            // state and is not passed to MetaGame here.
            this.gameObject.SetActive(false);
            isUnlocked = true;
            GameObject gameFlowGO = GameObject.Find("GameFlow");
            GameFlow gameflow = gameFlowGO.GetComponent<GameFlow>();
            if (gameflow != null && gameflow.unlockDialog != null)
            {
                gameflow.unlockDialog.ShowOk(string.Empty, string.Empty, null, false);
            }
            else
            {
                Debug.Log("unlock dialog not found");
            }

        }
    }

    public bool IsUnlocked()
    {
        return this.isUnlocked;
    }
}
