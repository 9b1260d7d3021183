using UnityEngine;

/// <summary>
/// Sits on "World List": fills it with one entry per world of MetaGame.worlds, each a copy of
/// WorldItem labelled with the world's name, one under the other.
/// </summary>
public class PopulateWorldList : MonoBehaviour
{
	public GameObject WorldItem;
	public float ItemSpacing = 1f;

	/// <summary>
	/// Needs MetaGame.Init to have made the worlds.
	/// </summary>
	public void Init()
	{
		for (int i = 0; i < MetaGame.worlds.Count; i++)
		{
			GameObject item = Instantiate(WorldItem) as GameObject;
			item.name = "World " + (i + 1);
			item.transform.parent = transform;
			item.transform.localPosition = WorldItem.transform.localPosition - new Vector3(0f, ItemSpacing * i, 0f);
			item.SetActive(true);

			SpriteText label = item.GetComponentInChildren<SpriteText>();
			if (label != null)
			{
				label.Text = MetaGame.worlds[i].Name;
			}
		}
	}
}
