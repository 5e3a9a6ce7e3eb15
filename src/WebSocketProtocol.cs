/*
 * Builds the JSON texts the manager sends, each a JsonObject with a type key. It also holds the
 * per-device data those texts carry: a uid kept in PlayerPrefs, a rate set from outside, and a
 * geohash encoder used for the nearby matching key.
 */
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

/// <summary>
/// The matching protocol: this device's uid and rate, and the JSON requests sent to the matching
/// server (join, update_status, request_status, message).
/// </summary>
public static class WebSocketProtocol
{
	private const string UID_KEY = "WebSocketProtocol.uid";
	private const string GEOHASH_BASE32 = "0123456789bcdefghjkmnpqrstuvwxyz";

	/// <summary>
	/// IncludeFields makes public fields of the models serialize. The manager reads server texts
	/// with these same options.
	/// </summary>
	public static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { IncludeFields = true };

	/// <summary>
	/// The rate is zero until SetUserRate is called, and it is read when the join is built.
	/// </summary>
	private static int s_UserRate;
	public static int UserRate { get { return s_UserRate; } }

	public static void SetUserRate( int rate )
	{
		s_UserRate = rate;
	}

	/// <summary>This device's uid: a GUID made once and kept in PlayerPrefs.</summary>
	public static string GenerateUID()
	{
		string uid = PlayerPrefs.GetString( UID_KEY, "" );
		if ( string.IsNullOrEmpty( uid ) )
		{
			uid = System.Guid.NewGuid().ToString();
			PlayerPrefs.SetString( UID_KEY, uid );
			PlayerPrefs.Save();
		}
		return uid;
	}

	/// <summary>Standard geohash of a position (precision 6 is a cell of about 1.2 km x 0.6 km).</summary>
	public static string GeoHash( double latitude, double longitude, int precision = 6 )
	{
		double latMin = -90, latMax = 90, lonMin = -180, lonMax = 180;
		StringBuilder hash = new StringBuilder();
		bool even = true;
		int bit = 0, ch = 0;
		// Bits alternate between longitude and latitude, longitude first, and each bit halves the
		// range around the point. Every 5 bits pick one of the 32 alphabet characters, so
		// precision 6 takes 30 bits, 15 per axis. For longitude 100 the first bit is 1 (100 >= 0)
		// and the range becomes 0 to 180.
		while ( hash.Length < precision )
		{
			if ( even )
			{
				double mid = ( lonMin + lonMax ) / 2;
				if ( longitude >= mid ) { ch = ( ch << 1 ) | 1; lonMin = mid; }
				else { ch <<= 1; lonMax = mid; }
			}
			else
			{
				double mid = ( latMin + latMax ) / 2;
				if ( latitude >= mid ) { ch = ( ch << 1 ) | 1; latMin = mid; }
				else { ch <<= 1; latMax = mid; }
			}
			even = !even;
			if ( ++bit == 5 )
			{
				hash.Append( GEOHASH_BASE32[ch] );
				bit = 0;
				ch = 0;
			}
		}
		return hash.ToString();
	}

	public static string Join( MemberModel member, int rate, string version, string geohash )
	{
		// A null geohash is written as a JSON null under its key.
		return new JsonObject {
			["type"] = "join", ["uid"] = member.uid, ["name"] = member.name,
			["rate"] = rate, ["version"] = version, ["geohash"] = geohash,
		}.ToJsonString();
	}

	public static string UpdateStatus( GameStatusModel status )
	{
		return new JsonObject { ["type"] = "update_status", ["status"] = JsonSerializer.SerializeToNode( status, JsonOptions ) }.ToJsonString();
	}

	public static string RequestStatus()
	{
		return new JsonObject { ["type"] = "request_status" }.ToJsonString();
	}

	public static string Message( GameMessageModel message )
	{
		return new JsonObject { ["type"] = "message", ["message"] = JsonSerializer.SerializeToNode( message, JsonOptions ) }.ToJsonString();
	}
}
