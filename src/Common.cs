/*
 * Shortens a string to n characters, replacing the tail with an ellipsis.
 */
using UnityEngine;

public static class Common
{
	public static string ShortenString (string s, int n)
	{
		string result = s;
		if(s.Length > n){
			// Takes n-1 characters so the appended "…" brings the length to exactly n, e.g.
			// "abcdef" with n=4 gives "abc…".
			result = s.Substring(0,(n-1));
			result += "…";
		}
		return result;
	}
}
