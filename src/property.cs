/*
 * Static settings for identifiers, server endpoints, save version and flags. The static
 * constructor calls init, so when release is set the production values replace the development
 * ones before any field is read.
 */
using UnityEngine;

public static class Property {
	public static string BundleIdentifier = "com.example.game";
	
	public static string DEVELOPMENT_API_URL = "http://stg.api.example/";
	public static string PRODUCTION_API_URL = "http://api.example/";
	
	public static string SAVE_VERSION = "10011";
	public static bool release = true;
	public static SystemLanguage language = SystemLanguage.Japanese;
	public static bool debugLog = true;
	public static Vector3 screen = new Vector3(480, 800, 0);
	
	/// <summary>
	/// Fields initialise in declaration order, so DEVELOPMENT_API_URL already holds its value here.
	/// </summary>
	public static string ApiUrl = DEVELOPMENT_API_URL;
	
	public static string AppVersion = "1";

	public static string DEVELOPMENT_MATCHING_URL = "http://stg.matching.example/ajax/server/top/aid/com.example.game";
	public static string PRODUCTION_MATCHING_URL = "http://matching.example/ajax/server/top/aid/com.example.game";
	public static string MatchingUrl = DEVELOPMENT_MATCHING_URL;

	static Property() {
		init();
	}

	public static string SaveVersion() {
		// With release true, init sets SAVE_VERSION to "9999", so this returns "9999_".
		return SAVE_VERSION + "_";
	}

	public static void init() {
		if( release ) {
			SAVE_VERSION = "9999";
			language = SystemLanguage.Japanese;
			debugLog = false;
			ApiUrl = PRODUCTION_API_URL;
			MatchingUrl = PRODUCTION_MATCHING_URL;
		}
	}
}
