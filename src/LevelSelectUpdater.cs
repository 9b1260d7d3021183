/*
 * Whenever enabled, sets the text's localization ID to the current world's title, counting worlds
 * from 1.
 */
using UnityEngine;
using FenvaVel.Extentions;

[AddComponentMenu("UI/Level Select Updater")]
[RequireComponent(typeof(SpriteText))]
public class LevelSelectUpdater : MonoBehaviour
{
    void OnEnable()
    {
		GetComponent<SpriteText>().LocalizationID = "FEHC_World_Select_W" + (MetaGame.currentWorld + 1);
    }
}
