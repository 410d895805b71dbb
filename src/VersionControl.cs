/*
 * At Start, checks that both the stored last version and the current version match the expected
 * format and logs whether the current version is newer. If either string fails the format check,
 * it logs that instead.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class VersionControl : MonoBehaviour {
	
	private bool endVersionControl = false;
	
	public void Start() {
		ProcessVersionControl();
	}
	
	public void ProcessVersionControl() {
		string oldVersion = Manager.UserProfileManager.LastVersion;
		string newVersion = Manager.Version;
		
		Debug.Log(oldVersion+" "+newVersion);
		
		if (CheckVersionFormat(oldVersion) && CheckVersionFormat(newVersion)) {
			Debug.Log("IsVersionUpdate "+IsVersionUpdate(oldVersion, newVersion));
		} else {
			Debug.Log("format is incorrect in one of the version "+oldVersion+", "+newVersion);
		}
		
		endVersionControl = true;
	}
	
	private bool CheckVersionFormat(string version) {
		// Matches anywhere in the string, case-insensitively, e.g. "v1.2.3 (a)" or "V10.0.4 (B)".
		string pattern = "(v\\d+.\\d+.\\d+ \\([a-z]\\))";
		Regex rx = new Regex(pattern, RegexOptions.IgnoreCase);
		return rx.IsMatch(version);
	}
	
	private List<int> FormatVersion(string version) {
		List<int> versionNumber = new List<int>();
		string[] versionParts = version.Split(new char[] {' '});
		if (versionParts.Length > 1) {
			versionParts = versionParts[0].Split(new char[] {'.'});
		}
		
		for (int i = 0; i < versionParts.Length; i++) {
			// The first part loses its leading letter, so "v1.2.3 (a)" yields [1, 2, 3].
			versionNumber.Add( int.Parse( (i==0)? versionParts[i].Substring(1) : versionParts[i] ));
		}
		return versionNumber;
	}
	
	/// <summary>
	/// Compares major, then minor, then patch, and returns at the first difference. From 1.9.9 to
	/// 2.0.0 gives true, from 1.4.0 to 1.3.9 gives false, and equal versions give false.
	/// </summary>
	public bool IsVersionUpdate(string fromVersion, string toVersion) {
		List<int> fromVersionNumber = FormatVersion(fromVersion);
		List<int> toVersionNumber = FormatVersion(toVersion);
		
		if (toVersionNumber[0] > fromVersionNumber[0]) {	// update major version
			return true;
		}
		if (toVersionNumber[0] < fromVersionNumber[0]) {
			return false;
		}
		
		if (toVersionNumber[1] > fromVersionNumber[1]) {	// update minor version
			Debug.Log("1");
			return true;
		}
		if (toVersionNumber[1] < fromVersionNumber[1]) {
			return false;
		}
		
		if (toVersionNumber[2] > fromVersionNumber[2]) {	// update patch version
			Debug.Log("2");
			return true;
		}
		
		return false;
	}
}
