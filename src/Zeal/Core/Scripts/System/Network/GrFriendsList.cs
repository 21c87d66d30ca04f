/*
 * Holds friends as (playerId, user) pairs sorted by user name: addEntry inserts each one before
 * the first entry that compares equal or greater, so no separate sort is needed. finalise must be
 * called after the last addEntry to copy the names into the array returned by names. Until
 * finalise runs again, including after clear, names keeps the previous array. Lookups are linear
 * scans.
 */
using System;
using System.Collections.Generic;

public class GrFriend
{
	private string mPlayerId;
	private string mUser;

	public GrFriend( string playerId, string user )
	{
		mPlayerId = playerId;
		mUser = user;
	}

    ~GrFriend()
	{
	}

	public string playerId
	{
		get { return mPlayerId; }
	}

	public string user
	{
		get { return mUser; }
	}
};

//----------------------------------------------------------
public class GrFriendsList
{
	private List<GrFriend> mList;

	private string[] mNames;								// current list, freezed for use with OpenFeint

	public GrFriendsList()
	{
		mList = new List<GrFriend>();
		// Starts empty so names does not return null before the first finalise.
		mNames = new string[0];
	}

    ~GrFriendsList()
	{
	}

	public void addEntry( string playerId, string user )
	{
		GrFriend friend = new GrFriend( playerId, user );

		// insert in alphabetical order
		for ( int i = 0; i < mList.Count; ++i )
		{
			GrFriend item = mList[i];
			// Culture-sensitive compare, and duplicates are allowed: adding "Bob" to [Amy, Bob,
			// Cy] inserts before the existing Bob, at index 1.
			if ( String.Compare( user, item.user ) <= 0 )
			{
				mList.Insert( i, friend );
				return;
			}
		}
		mList.Add( friend );
	}

	// Call this once your list has received all friends from openfeint
	public void finalise()
	{
		// Create the persistent array of user names
		mNames = new string[mList.Count];
		int i = 0;
		foreach ( GrFriend item in mList )
		{
			mNames[i++] = item.user;
		}
	}

	/// <summary>
	/// Calls the delegate on each friend in sorted order.
	/// </summary>
	public void applyDelegateToFriends( Delegate delegateMethod )
	{
		foreach ( GrFriend friend in mList )
		{
			delegateMethod( friend );
		}
	}

	public bool containsPlayerId( string playerId )
	{
		foreach ( GrFriend item in mList )
		{
			// Exact string equality; null matches only a null id.
			if ( playerId == item.playerId )
			{
				return true;
			}
		}
		return false;
	}

	public bool containsUser( string user )
	{
		foreach ( GrFriend item in mList )
		{
			if ( user == item.user )
			{
				return true;
			}
		}
		return false;
	}

	public void clear()
	{
		mList.Clear();
	}

	public void debugPrint()
	{
		addMessage( "Friends:-" );
		foreach ( GrFriend item in mList )
		{
			addMessage( String.Format( "id:{0} user:{1}", item.playerId, item.user ) );
		}
	}

	public string[] names
	{
		get { return mNames; }
	}

	public int count
	{
		get { return mList.Count; }
	}

	private void addMessage( string text )
	{
		GrConsole console = GrSingleton<GrConsole>.getInstance();
		console.addMessage( GrConsole.eType.Network, "GrFriendsList: " + text );
	}

	/// <summary>
	/// Nested delegate type; inside this class the name Delegate refers to it, not System.Delegate.
	/// </summary>
	public delegate void Delegate( GrFriend item );
};
//----------------------------------------------------------
