/*
 * A scene-wide singleton posts HTTP forms that fetch leaderboard text for each level and download
 * a build file, pacing both with one shared request counter. Each post raises m_requestCount.
 * FrameUpdate clears it once at least a second has passed, and the coroutines poll in short
 * real-time waits while the count is at the cap. Without FrameUpdate calls the count is never
 * cleared, and waiting coroutines keep waiting. Leaderboard replies go to
 * LeaderboardCache.ParseAndStoreData. Build bytes are written to the temp directory, and then the
 * splash screen panel is notified.
 */
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security;
using UnityEngine;

public class DataQuerySystem : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; Get returns null before any instance has woken, and a later instance replaces
	/// an earlier one.
	/// </summary>
	private static DataQuerySystem m_instance;

	/// <summary>
	/// Cap on posts within one reset window; while the count is at or above it, coroutines wait
	/// m_requestWaitTime real seconds (1/16 s by default) and check again.
	/// </summary>
	public int m_maxRequestsPerSecond = 144;
	public float m_requestWaitTime = 1 / 16.0f;

	private float m_lastRequestCountUpdate = 0f;
	private int m_requestCount = 0;

	#region Leaderboards

	private const string C_GET_LEADERBOARD = "https://service.example/cgi-bin/getLeaderboard.php";

	#endregion // Leaderboards

	#region Build

	private const string C_GET_BUILD = "https://www.service.example/cgi-bin/getLatestBuild.php";

	#endregion // Build

	public static DataQuerySystem Get()
	{
		return m_instance;
	}

	void Awake()
	{
		m_instance = this;
	}

	#region Data Request Rate Limiting 

	public void FrameUpdate()
	{
		// The window runs from the last reset, not from whole seconds: after a reset at 2.3 s the
		// next one happens on the first call where Time.time is at least 3.3.
		float subtractedTime = Time.time - m_lastRequestCountUpdate;

		// Every second we just reset the request count.
		if( subtractedTime >= 1f )
		{
			m_requestCount = 0;
			m_lastRequestCountUpdate = Time.time;
		}
	}

	#endregion // Data Request Rate Limiting 

	#region Leaderboards

	public void QueryLeaderboards( List< string > levels )
	{
		StartCoroutine( RequestLeaderboardData( levels ) );
	}

	/// <summary>
	/// Levels are sent in list order, and the loop waits only at the cap, so up to
	/// m_maxRequestsPerSecond posts can be in flight at once.
	/// </summary>
	private IEnumerator RequestLeaderboardData( List< string > levels )
	{
		for( int i = 0; i < levels.Count; i++ )
		{
			while( m_requestCount >= m_maxRequestsPerSecond )
			{
				yield return new WaitForSecondsRealtime( m_requestWaitTime );
			}

			PostLeaderboardGet( C_GET_LEADERBOARD, levels[ i ], LeaderboardCache.ParseAndStoreData );
		}
	}

	private WWW PostLeaderboardGet( string url, string levelName, LeaderboardCallback onComplete )
	{
		// Counted when sent, including resends after a 503 reply.
		m_requestCount++;
		
		GameSystem gameSystem = GameSystem.Get();
		WWWForm form = new WWWForm();
		
		bool debugging = gameSystem.m_debuggingEnabled;
		bool demoMode = gameSystem.m_runMode == RunMode.eventDemo;

		// Event demo mode with the live-leaderboard option sends both flags as 0, the same as a
		// normal run.
		if( gameSystem.m_runMode == RunMode.eventDemo && gameSystem.m_useLiveLeaderboardInDemoMode )
		{
			debugging = false;
			demoMode = false;
		}

		form.AddField( "levelName", levelName );
		form.AddField( "demoMode", demoMode ? 1 : 0 );
		form.AddField( "debuggingEnabled", debugging ? 1 : 0 );
		// levelName has to be a key of m_levelData, since its version number is read here.
		form.AddField( "levelVersionNumber", GameSystem.Get().m_levelData[ levelName ].m_versionNumber );
		form.AddField( "userID", PlayerProgress.GetUserID() );
		
		WWW www = new WWW( url, form );

		StartCoroutine( WaitForLeaderboardData( www, levelName, onComplete ) );

		return www;
	}

	private IEnumerator WaitForLeaderboardData( WWW www, string levelName, LeaderboardCallback onComplete )
	{
		// Yielding a WWW resumes this coroutine once the request has finished.
		yield return www;

		// check for errors
		if( www.error == null )
		{
			onComplete( levelName, www.text );
		}
		else
		{
			// A 503 reply waits for capacity and then posts again to the same URL; that resend
			// gets its own waiting coroutine, so each further 503 repeats the cycle.
			if( www.error.Contains( "503 Service Temporarily Unavailable" ) )
			{
				while( m_requestCount >= m_maxRequestsPerSecond )
				{
					yield return new WaitForSecondsRealtime( m_requestWaitTime );
				}

				PostLeaderboardGet( www.url, levelName, onComplete );
			}
			else
			{
				// Other errors reach the callback as text starting with "ERROR|" and then the
				// error, so the callback tells errors from data by that prefix.
				onComplete( levelName, "ERROR|" + www.error );
			}
		}
	}

	#endregion // Leaderboards

	#region Build 

	public void DownloadBuild( string outputFileName )
	{
		StartCoroutine( RequestBuild( outputFileName ) );
	}

	private IEnumerator RequestBuild( string outputFileName )
	{
		while( m_requestCount >= m_maxRequestsPerSecond )
		{
			yield return new WaitForSecondsRealtime( m_requestWaitTime );
		}

		BuildGet( C_GET_BUILD, outputFileName, SaveBuildFile );
	}

	private void SaveBuildFile( byte[] fileBytes, string fileName )
	{
		DirectoryInfo info = new DirectoryInfo( GameConstants.C_TEMP_DIR );

		if( !info.Exists )
		{
			Directory.CreateDirectory( GameConstants.C_TEMP_DIR );
		}

		// The path is C_TEMP_DIR concatenated directly with the name, so C_TEMP_DIR has to end
		// with a path separator.
		File.WriteAllBytes( GameConstants.C_TEMP_DIR + fileName, fileBytes );

		SplashScreenPanel.Get().BuildDownloadComplete();
	}

	private WWW BuildGet( string url, string outputFileName, FileQueryCallback onComplete )
	{
		m_requestCount++;

		GameSystem gameSystem = GameSystem.Get();

		DebugOrRelease debugOrRelease = gameSystem.m_debugOrRelease;

		string ivBase64;
		// Util.Encrypt returns the ciphertext and passes the IV back as base64 through the out
		// parameter; both are posted, the IV in the "iv" field.
		string encryptedXML = Util.Encrypt( GameConstants.C_DL_PW, GameConstants.C_DL_BASE_64_KEY, out ivBase64 );
		string platform = "WIN";

		WWWForm form = new WWWForm();
		form.AddField( "buildTarget", debugOrRelease.ToString() );
		form.AddField( "buildType", "patcher" );
		form.AddField( "platform", platform );
		form.AddField( "iv", ivBase64 );
		form.AddField( "action", encryptedXML );

		WWW www = new WWW( url, form );

		// The splash screen panel receives the live request object before the wait starts.
		SplashScreenPanel.Get().SetCurrentDownload( www );

		StartCoroutine( BuildWaitForRequest( www, outputFileName, onComplete ) );
		
		return www;
	}

	private IEnumerator BuildWaitForRequest( WWW www, string fileName, FileQueryCallback onComplete )
	{
		yield return www;

		if( www.error == null )
		{
			// A reply whose text is exactly "noBuild" counts as a failure; any other body is
			// treated as the file's bytes.
			if( www.text == "noBuild" )
			{
				SplashScreenPanel.Get().BuildDownloadFailed();
			}
			else
			{
				onComplete( www.bytes, fileName );
			}
		}
		else
		{
			// Errors are only logged, and the splash panel is not told.
			Debug.Log( www.error );
		}
	}

	#endregion // Build 
}
