/*
 * Keeps a four-part version in static fields, parsed from a Major.Minor.Patch.Build string or text
 * resource and rendered back by BuildId.
 */
using UnityEngine;

public class BuildVersion { 
	
	public static int Major = 1;
	public static int Minor = 0;
	public static int Patch;
	public static int Build;
	
	public static string BuildId () {
		return Major + "." + Minor + "." + Patch + "." + Build;
	}
	
	public static void InitializeFromFile (string filename) {
		var file = Resources.Load(filename) as TextAsset;
		Initialize(file.text);
	}
	
	public static void Initialize (string versionString) {
		string [] nums = versionString.Split('.');
		Major = int.Parse(nums[0]);
		Minor = int.Parse(nums[1]);
		Patch = int.Parse(nums[2]);
		Build = int.Parse(nums[3]);
	}
	
}
