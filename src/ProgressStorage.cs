/*
 * Keeps per-level star status in memory, keyed by world and level, and loads and saves it through
 * PlayerPrefs as strings of Y and N, one letter per star. Each status holds two bits: earned in an
 * earlier session and earned in this one. Loading turns Y into previously earned, and saving
 * writes Y for any status except never earned. Out-of-range world or level numbers throw; a star
 * index past the stored array reads as false.
 */
using UnityEngine;
using System.Collections;

public class ProgressStorage
{
	private const int MAX_WORLDS = 10; 	
	private const int MAX_LEVELS_PER_WORLD = 10;	
	private const int MAX_STARS_PER_WORLD = 5;
	
	/// <summary>
	/// The two middle values are single bits and the last is both together.
	/// </summary>
	private enum StarStatus
	{
		NEVER_EARNED = 0,
		PREVIOUSLY_EARNED,
		CURRENTLY_EARNED,
		PREVIOUSLY_AND_CURRENTLY_EARNED,
	};

	/// <summary>
	/// Maps a level key to its StarStatus array; levels never saved have no entry.
	/// </summary>
	Hashtable m_worldStars;
	
	public ProgressStorage()
	{
		m_worldStars = new Hashtable();
	}
														
	public void InitFromStorage()
	{										
		// Replaces the whole table, so any state held only in memory is dropped.
		m_worldStars = new Hashtable();
	
		for( int world = 0; world < MAX_WORLDS; ++world )
		{
			for( int level = 0; level < MAX_LEVELS_PER_WORLD; ++level )
			{
				string key = _GetLevelString( world, level );
				string value = PlayerPrefs.GetString( key, "DOES NOT EXIST" );
				
				// This default marks a missing key, so levels with no save are skipped.
				if( value == "DOES NOT EXIST" )
				{
					continue;
				}
				
				StarStatus[] worldStars = _ConvertFromStarString( value );
				
				m_worldStars.Add( key, worldStars );
			}
		}
	}
				                                                    
	public void UpdateToStorage()
	{
		for( int world = 0; world < MAX_WORLDS; ++world )
		{
			for( int level = 0; level < MAX_LEVELS_PER_WORLD; ++level )
			{
				string key = _GetLevelString( world, level );
				if( m_worldStars.ContainsKey( key ) == false )
				{
					continue;
				}
				
				StarStatus[] worldStars = (StarStatus[])m_worldStars[key];

				string value = _ConvertToStarString( worldStars );
				
				// Only levels present in memory are written; stored keys for other levels are left
				// as they are.
				PlayerPrefs.SetString( key, value );
			}
		}
		
		PlayerPrefs.Save();
	}
	
	public void EraseStorage()
	{
		for( int world = 0; world < MAX_WORLDS; ++world )
		{
			for( int level = 0; level < MAX_LEVELS_PER_WORLD; ++level )
			{
				string key = _GetLevelString( world, level );
				string value = PlayerPrefs.GetString( key, "DOES NOT EXIST" );
				
				if( value == "DOES NOT EXIST" )
				{
					continue;
				}

				// Only stored keys are deleted; the in-memory table keeps its contents.
				PlayerPrefs.DeleteKey( key );
			}
		}
	}
	
	public void ResetCurrent()
	{
		for( int world = 0; world < MAX_WORLDS; ++world )
		{
			for( int level = 0; level < MAX_LEVELS_PER_WORLD; ++level )
			{
				string key = _GetLevelString( world, level );
				if( m_worldStars.ContainsKey( key ) == false )
				{
					continue;
				}
				
				StarStatus[] worldStars = (StarStatus[])m_worldStars[key];
				// Clears the current-session bit: both earned becomes previously earned, and
				// currently earned becomes never earned.
				for( int i = 0; i < worldStars.Length; ++i )
				{
					if( worldStars[i] == StarStatus.PREVIOUSLY_AND_CURRENTLY_EARNED )
					{
						worldStars[i] = StarStatus.PREVIOUSLY_EARNED;
					}
					if( worldStars[i] == StarStatus.CURRENTLY_EARNED )
					{
						worldStars[i] = StarStatus.NEVER_EARNED;
					}
				}
			}
		}
	}
	
	public bool PreviouslyHadStarForLevel( int world, int level, int starIndex )
	{
		string key = _GetLevelString( world, level );
		
		if( m_worldStars.ContainsKey( key ) == false )
		{
			return false;
		}
		
		StarStatus[] star_arr = (StarStatus[])m_worldStars[key];
		if( starIndex >= star_arr.Length )
		{
			return false;
		}
		
		if( star_arr[starIndex] == StarStatus.PREVIOUSLY_AND_CURRENTLY_EARNED || star_arr[starIndex] == StarStatus.PREVIOUSLY_EARNED )
		{
			return true;
		}
		
		return false;
	}
	
	public bool CurrentlyHasStarForLevel( int world, int level, int starIndex )
	{
		string key = _GetLevelString( world, level );
		
		if( m_worldStars.ContainsKey( key ) == false )
		{
			return false;
		}
		
		StarStatus[] star_arr = (StarStatus[])m_worldStars[key];
		if( starIndex >= star_arr.Length )
		{
			return false;
		}
		
		if( star_arr[starIndex] == StarStatus.PREVIOUSLY_AND_CURRENTLY_EARNED 
			|| star_arr[starIndex] == StarStatus.CURRENTLY_EARNED )
		{
			return true;
		}
		
		return false;
	}
	
	public void DEBUG_DumpStorage()
	{
		for( int world = 0; world < MAX_WORLDS; ++world )
		{
			for( int level = 0; level < MAX_LEVELS_PER_WORLD; ++level )
			{
				string key = _GetLevelString( world, level );
				string value = PlayerPrefs.GetString( key, "DOES NOT EXIST" );
				
				if( value == "DOES NOT EXIST" )
				{
					UnityEngine.Debug.Log( "World " + world + " Level " + level + ":*" );
				}
				else
				{
					UnityEngine.Debug.Log( "World " + world + " Level " + level + ":" + value );
				}
			}
		}
		
	}
	
	public void DEBUG_DumpInternal()
	{
		for( int world = 0; world < MAX_WORLDS; ++world )
		{
			for( int level = 0; level < MAX_LEVELS_PER_WORLD; ++level )
			{
				string value= "World " + world + " Level " + level + ":";
				// Prints two letters per star, previous then current, so YN means earned before
				// but not this session; the five pairs are joined by dashes.
				for( int starIndex = 0; starIndex < MAX_STARS_PER_WORLD; ++starIndex )
				{
					bool nowB= CurrentlyHasStarForLevel( world, level, starIndex );
					bool wasB= PreviouslyHadStarForLevel( world, level, starIndex );
					
					value = value + ( wasB ? "Y" : "N" ) + ( nowB ? "Y" : "N" );
					
					if( starIndex != MAX_STARS_PER_WORLD - 1 )
					{
						value = value + "-";
					}
				}
					
				UnityEngine.Debug.Log( value );
			}
		}
	}
	
	private string _GetLevelString( int world, int level )
	{
		if( world < 0 
			|| world >= MAX_WORLDS 
			|| level < 0 
			|| level >= MAX_LEVELS_PER_WORLD )
		{
			throw new System.Exception( "Bad world/level combo" );
		}
		
		// For example, world 2 level 7 gives W2L7.
		return "W" + world + "L" + level;
	}
	
	private string _ConvertToStarString( StarStatus[] status )
	{
		string ret = string.Empty;

		for( int i = 0; i < status.Length; ++i )
		{
			// A star earned only this session is also saved as Y, so it reloads as previously
			// earned; for example, never, current, previous saves as NYY.
			if( status[i] == StarStatus.NEVER_EARNED )
			{
				ret = ret + "N";
			}
			else
			{
				ret = ret + "Y";
			}
		}

		return ret;
	}
	
	private StarStatus[] _ConvertFromStarString( string starString )
	{
		char[] status_arr = starString.ToCharArray();
		StarStatus[] ret = new StarStatus[status_arr.Length];
		
		// Any character other than Y or N aborts the whole load with an exception.
		for( int i = 0; i < status_arr.Length; ++i )
		{
			if( status_arr[i] == 'Y' )//earned star in an earlier session
			{
				ret[i] = StarStatus.PREVIOUSLY_EARNED;
			}
			else if( status_arr[i] == 'N' ) //obviously not
			{
				ret[i] = StarStatus.NEVER_EARNED;
			}
			else
			{
				throw new System.Exception( "Garbage character discovered in ProgressStorageString " + starString + " (should only contain Y's and N's)" );
			}
		}
		
		return ret;
	}
}
