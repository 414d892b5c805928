/*
 * Loads a key=value text resource into a dictionary in Awake and serves lookups by key. Before
 * each line is split at its first '=', escape sequences are expanded. If the line holds a platform
 * tag, that tag is replaced by the desktop or mobile value. String(path, obj) then fills <d=.../>
 * markers by walking public fields of obj through reflection. ResourceCostString builds cost text
 * from these strings.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using UnityEngine;

public class GameStrings : MonoBehaviour
{
	#region Platform Tags

	/// <summary>
	/// A tag looks like &lt;platform d:Click|m:Tap/&gt;; the value follows "d:" or "m:" and ends at
	/// "|" or "/&gt;".
	/// </summary>
	private static string m_platformTag = "<platform";
	private static string m_endTag = "/>";
	private static string m_desktopTag = "d:";
	private static string m_mobileTag = "m:";
	private static string m_separator = "|";

	#endregion // Platform Tags

	private static GameStrings m_instance;

	private Dictionary< string, string > m_gameStrings = new Dictionary<string, string>();

	private void Awake()
	{
		m_instance = this;

		TextAsset csvText = UnityEngine.Resources.Load( GameConstants.C_GAMESTRINGS_PATH + GameConstants.C_GAMESTRINGS_FILE ) as TextAsset;
		
		int endTagLength = m_endTag.Length;

		// Lines must be separated by CRLF; empty lines are dropped.
		foreach( string s in csvText.text.Split( new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries ) )
		{
			string gameString = s.Replace( "\\n", "\n" );
			gameString = gameString.Replace( "\\u00A9", "©" );
			gameString = gameString.Replace( "\\u2122", "™" );

			// If the string has a platform tag strip it and pick the correct value out.
			if( gameString.Contains( m_platformTag ) )
			{
				int tagStart = gameString.IndexOf( m_platformTag );
				// Takes the first "/>" in the line, which must come after the tag start.
				int tagEnd = gameString.IndexOf( m_endTag ) + endTagLength;
				string fullTagString = gameString.Substring( tagStart, tagEnd - tagStart );
				string tagValue = string.Empty;
				int tagValueStart = 0;
				int tagValueEnd = 0;

				switch( GameSystem.GetPlatformType() )
				{
					case PlatformType.desktop:
						tagValueStart = fullTagString.IndexOf( m_desktopTag ) + m_desktopTag.Length;
						break;

					case PlatformType.mobile:
						tagValueStart = fullTagString.IndexOf( m_mobileTag ) + m_mobileTag.Length;
						break;
				}

				// Tracing <platform d:Click|m:Tap/>: on desktop the scan stops at "|" and yields
				// "Click"; on mobile it stops at "/>" and yields "Tap".
				for( int i = tagValueStart; i < fullTagString.Length - 1; i++ )
				{
					if( fullTagString.Substring( i, 1 ) == m_separator || fullTagString.Substring( i, 2 ) == m_endTag )
					{
						tagValueEnd = i;
						break;
					}
				}

				if( tagValueStart > 0 && tagValueEnd > 0 )
				{
					tagValue = fullTagString.Substring( tagValueStart, tagValueEnd - tagValueStart );
				}

				// If no end was found, tagValue stays empty and the tag is simply removed.
				gameString = gameString.Replace( fullTagString, tagValue );
			}
			
			// Only the first '=' separates key from value, so values may contain '='; a repeated
			// key makes Dictionary.Add throw.
			int index = gameString.IndexOf("=");

			if( index == -1 )
			{
				print("ERROR loading gamestring " + s);
			}
			else
			{
				m_gameStrings.Add(	gameString.Substring( 0, index ), gameString.Substring( index + 1 ) );
			}
		}
	}

	public static GameStrings Get()
	{
		return m_instance;
	}

	/// <summary>
	/// An empty path returns empty without a lookup. A missing key also returns empty and is logged
	/// only when game string debugging is on. With that setting on, found strings get a "[GS]"
	/// prefix.
	/// </summary>
	public static string String( string path )
	{
		if( path == string.Empty )
		{
			return string.Empty;
		}

		Dictionary< string, string > strings = Get().m_gameStrings;

		if( strings.ContainsKey( path ) )
		{
			if( GameSystem.Get().m_debugSettings.m_debugGameStrings )
			{
				return "[GS]" + strings[ path ];
			}
			else
			{
				return strings[ path ];
			}
			
		}
		else
		{
			if( GameSystem.Get().m_debugSettings.m_debugGameStrings )
			{
				print( "ERROR GameString " + path + " does not exist." );
			}
		}

		return string.Empty;
	}

	/// <summary>
	/// Example: "Score: &lt;d=stats.score/&gt;" with obj.stats.score equal to 42 gives "Score: 42".
	/// A ",N" before "/&gt;" caps the value at N characters, and only one digit is read; the path
	/// end is moved back two characters to drop ",N".
	/// </summary>
	public static string String( string path, object obj )
	{
		string gamestring = String( path );
		
		if( gamestring == string.Empty )
		{
			return string.Empty;
		}

		// Look for format markup in string <d=...>
		for( int i = 0; i < gamestring.Length; i++ )
		{
			// Needs at least three characters after i to hold "<d=".
			if( i + 3 < gamestring.Length )
			{
				if( gamestring.Substring( i, 3 ) == "<d=" )
				{
					// Get the path of the data inside the markup <d=data.to.get.from.here/>

					int markupEnd = 0;
					int maxLength = 0;

					for( int j = i + 3; j < gamestring.Length; j++ )
					{
						// Find where the the substring index stop
						if( gamestring[ j ] == ',' )
						{
							maxLength = Util.IntParseFast( gamestring[ j + 1 ].ToString() );
						}

						// Find where the the substring index stop
						if( j + 1 < gamestring.Length )
						{
							if( gamestring.Substring( j, 2 ) == "/>" )
							{
								markupEnd = j;			

								break;
							}
						}
					}

					int copyStopIndex = markupEnd;

					if( maxLength > 0 )
					{
						copyStopIndex -= 2;
					}

					string pathString = gamestring.Substring( i + 3, copyStopIndex - i - 3 );
					
					string value = ValueFromVariablePath( pathString, obj, path );

					if( maxLength > 0 && maxLength < value.Length )
					{
						value = value.Substring( 0, maxLength );
					}

					// Replace the markup with the value pulled from the path.
					gamestring = gamestring.Substring( 0, i ) + value + gamestring.Substring( markupEnd + 2 );

					// Advance the parse index
					i += value.Length - 1;
				}
			}
			else
			{
				break;
			}
		}

		return gamestring;
	}

	/// <summary>
	/// Recurses on the part of the path after its first '.'. The field is found with GetField, so
	/// only public fields are found. The last segment returns the field value's ToString(). Any
	/// missing field is logged and yields an empty string.
	/// </summary>
	private static string ValueFromVariablePath( string varPath, object obj, string gamestringPath )
	{
		int startOfNext = -1;

		// Parse the object field out of the varPath
		for( int i = 0; i < varPath.Length; i++ )
		{
			if( varPath[ i ] == '.' )
			{
				startOfNext = i;
				break;
			}
		}

		// We are not at the end of the path
		if( startOfNext > -1 )
		{
			// Do a sub paring at the next field on the object found 
			string firstField = varPath.Substring( 0, startOfNext );
			string nextFieldPath = varPath.Substring( startOfNext + 1 );
			
			FieldInfo fx = obj.GetType().GetField( firstField );
			
			if( fx == null )
			{
				print( "ERROR Could not find field " + firstField + " on " + obj.GetType() + " while parsing string " + gamestringPath );
				return string.Empty;
			}
			
			object nextObj = fx.GetValue( obj );

			return ValueFromVariablePath( nextFieldPath, nextObj, gamestringPath );
		}
		else	// We have reached the end of the path.
		{
			FieldInfo fx = obj.GetType().GetField( varPath );

			if( fx == null )
			{
				print( "ERROR Could not find field " + varPath + " on " + obj.GetType() + " while parsing string " + gamestringPath );
				return string.Empty;
			}
			else
			{
				return fx.GetValue( obj ).ToString();
			}
		}
	}

	/// <summary>
	/// Lists the non-zero amounts in the order workers, gold, upgradium, each with its singular or
	/// plural name string. Any amount the player cannot cover is wrapped in red rich-text tags.
	/// Example: a cost of 2 workers and 1 gold against 1 worker and 5 gold gives
	/// "&lt;color=red&gt;2 " plus the plural egg name and "&lt;/color&gt;, 1 " plus the singular
	/// flour name.
	/// </summary>
	public static string ResourceCostString( Resources cost, Resources playerResources, bool includeWorkers = true )
	{
		string costString = string.Empty;
		string costName = string.Empty;
		bool hasItem = false;

		// Eggs
		if( includeWorkers && cost.workers > 0 )
		{
			if( cost.workers > 1 )
			{
				costName = GameStrings.String( "Resource/Name/Egg/Plural" );
			}
			else
			{
				costName = GameStrings.String( "Resource/Name/Egg/Singular" );	
			}

			// Can't afford? Tag it as red!
			if( playerResources.workers >= cost.workers )
			{
				costString += cost.workers + " " + costName;
			}
			else
			{
				costString += "<color=red>" + cost.workers + " " + costName + "</color>";
			}

			hasItem = true;
		}

		// Flour
		if( cost.gold > 0 )
		{
			// hasItem places the separator only between items, never before the first.
			if( hasItem ) { costString += ", "; }

			if( cost.gold > 1 )
			{
				costName = GameStrings.String( "Resource/Name/Flour/Plural" );
			}
			else
			{
				costName = GameStrings.String( "Resource/Name/Flour/Singular" );
			}

			// Can't afford? Tag it as red!
			if( playerResources.gold >= cost.gold )
			{
				costString += cost.gold + " " + costName;
			}
			else
			{
				costString += "<color=red>" + cost.gold + " " + costName + "</color>";
			}

			hasItem = true;
		}

		// Upgradium
		if( cost.upgradium > 0 )
		{
			if( hasItem ) { costString += ", "; }

			if( cost.upgradium > 1 )
			{
				costName = GameStrings.String( "Resource/Name/Upgradium/Plural" );
			}
			else
			{
				costName = GameStrings.String( "Resource/Name/Upgradium/Singular" );
			}


			// Can't afford? Tag it as red!
			if( playerResources.upgradium >= cost.upgradium )
			{
				costString += cost.upgradium + " " + costName;
			}
			else
			{
				costString += "<color=red>" + cost.upgradium + " " + costName + "</color>";
			}

			hasItem = true;
		}

		return costString;
	}
}
