/*
 * Keeps per-item gallery counts, viewed flags and totals in parallel arrays indexed by slot, and
 * mirrors them in PlayerPrefs under keys such as "GalleryCount_3". The constructor loads the saved
 * slots and then records an interaction with "squid". InteractWithItem finds or appends a slot,
 * View clears an item's unviewed state, and a change persists only when WriteToStorage is called.
 * The dirty count tracks found items not yet viewed: it rises on an item's first find and falls in
 * View.
 */
using UnityEngine;

public class GalleryTracker
{
	/// <summary>
	/// Slots are never reused or compacted, so the distinct names seen over a save must stay within
	/// these 200 slots.
	/// </summary>
	private const int MAX_ITEMS = 200;
	private int[] m_counts;
	private bool[] m_viewed;
	private string[] m_names;

	private int m_highestIndex;
	private int m_treasureCount;
	private int m_nonTreasureCount;
	private int m_dirtyCount;

	public GalleryTracker()
	{
		m_highestIndex = -1;
		m_counts = new int[MAX_ITEMS];
		m_viewed = new bool[MAX_ITEMS];
		m_names = new string[MAX_ITEMS];
		m_dirtyCount = 0;

		for(int i = 0; i < MAX_ITEMS; ++i)
		{
			// A slot whose name key is missing stays a null gap, and m_highestIndex ends at the
			// last saved slot, so gaps below it are still scanned.
			string galleryName = PlayerPrefs.GetString("GalleryName_"+i, string.Empty);
			if(galleryName != string.Empty)
			{
				m_names[i] = galleryName;
				m_counts[i] = PlayerPrefs.GetInt("GalleryCount_"+i);
				m_viewed[i] = (PlayerPrefs.GetInt ("GalleryViewed_"+i) == 1);
				m_highestIndex = i;
			}
		}

		m_treasureCount = PlayerPrefs.GetInt("TreasureCount");
		m_nonTreasureCount = PlayerPrefs.GetInt("NonTreasureCount");
		m_dirtyCount = PlayerPrefs.GetInt("DirtyCount");

		InteractWithItem("squid", false);
	}

	public void WriteToStorage()
	{
		for(int i =0; i <= m_highestIndex; ++i)
		{
			// Zero-count slots are removed from storage, so after Reset they reload as gaps rather
			// than as zero entries.
			if(m_counts[i] == 0){
				PlayerPrefs.DeleteKey("GalleryName_"+i);
				PlayerPrefs.DeleteKey("GalleryCount_"+i);
				PlayerPrefs.DeleteKey("GalleryViewed_"+i);
			}
			else
			{
				PlayerPrefs.SetString("GalleryName_"+i, m_names[i]);
				PlayerPrefs.SetInt("GalleryCount_"+i, m_counts[i]);

				int viewed = 0;
				if(m_viewed[i]){
					viewed = 1;
				}

				PlayerPrefs.SetInt("GalleryViewed_"+i, viewed);
			}
		}

		PlayerPrefs.SetInt("TreasureCount", m_treasureCount);
		PlayerPrefs.SetInt("NonTreasureCount", m_nonTreasureCount);
		PlayerPrefs.SetInt("DirtyCount", m_dirtyCount);
	}

	public void InteractWithItem(string item, bool isTreasure){
		for(int i = 0; i <= m_highestIndex; ++i)
		{
			if(m_names[i] == item)
			{
				++m_counts[i];

				// Only the first find raises the totals and the dirty count; later finds raise
				// just the item's count.
				if(m_counts[i] == 1)
				{
					if(isTreasure){
						++m_treasureCount;
					}else{
						++m_nonTreasureCount;
					}

					m_viewed[i] = false;
					++m_dirtyCount;
				}

				return;
			}
		}

		// An unknown name is appended after the highest slot with count 1; it is never placed in
		// an earlier gap.
		m_highestIndex++;
		m_names[m_highestIndex] = item;
		m_counts[m_highestIndex] = 1;

		if(isTreasure){
			++m_treasureCount;
		}else{
			++m_nonTreasureCount;
		}

		++m_dirtyCount;
	}

	public void Reset(){
		for(int i = 0; i <= m_highestIndex; ++i)
		{
			m_counts[i] = 0;
			m_viewed[i] = false;
		}
		
		m_treasureCount = 0;
		m_nonTreasureCount = 0;
		m_dirtyCount = 0;

		InteractWithItem("squid", false);
		WriteToStorage();
	}

	public bool HasFoundItem(string item)
	{
		for(int i = 0; i <= m_highestIndex; ++i)
		{
			if(m_names[i] == item)
			{
				if(m_counts[i] > 0){
					return true;
				}else{
					return false;
				}
			}
		}
		
		return false;
	}

	public int GetItemCount(string item)
	{
		for(int i = 0; i <= m_highestIndex; ++i)
		{
			if(m_names[i] == item)
			{
				return m_counts[i];
			}
		}
		
		return 0;
	}

	public int GetTreasureCount(){
		return m_treasureCount;
	}

	public int GetNonTreasureCount(){
		return m_nonTreasureCount;
	}

	public int GetDirtyCount(){
		return m_dirtyCount;
	}

	public void View(string item)
	{
		for(int i = 0; i <= m_highestIndex; ++i)
		{
			if(m_names[i] == item && !m_viewed[i])
			{
				m_viewed[i] = true;
				--m_dirtyCount;
				return;
			}
		}
	}

	public bool ShouldDisplayUnviewed(string item)
	{
		for(int i = 0; i <= m_highestIndex; ++i)
		{
			if(m_names[i] == item)
			{
				if(!m_viewed[i] && m_counts[i] > 0)
				{
					return true;
				}else{
					return false;
				}
			}
		}

		return false;
	}
}
