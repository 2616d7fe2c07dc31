/*
 * Lists JSON override files in a ResponseOverrides folder under persistentDataPath, and rewrites
 * quoted time tokens in a line into game-time numbers.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using DorvaDex;
using DorvaDex.Data;
using System.Text.RegularExpressions;

public class ResponseOverrides
{
	private static string responseOverridePath = Application.persistentDataPath + "/ResponseOverrides";

	public static string ResponseOverridePath { get { return responseOverridePath; } }

	public static string[] GetOverrideFiles()
	{
		// CreateDirectory does nothing when the folder exists, so a fresh install gets an empty
		// array instead of a DirectoryNotFoundException.
		Directory.CreateDirectory(responseOverridePath);
		return Directory.GetFiles (responseOverridePath, "*.json");
	}

	public static bool ShouldOverride(string file, string apiCall=null, bool? set=null)
	{
		string fileName = Path.GetFileName(Path.GetDirectoryName(Path.GetDirectoryName(file))) + "/" + Path.GetFileNameWithoutExtension(file);
		var overrideResult = false;

		return overrideResult;
	}

	[Conditional("UNITY_EDITOR")]
	public static void Process(JSONObject json)
	{
	}

	private static string SubstituteTime(string line)
	{
		// The match includes the surrounding quotes, so a token such as "~NOW-30~" becomes a bare
		// number. An empty digit run makes long.Parse throw.
		var m = Regex.Match(line, @""""+Regex.Escape("~NOW")+"(?<sign>[+-])(?<seconds>[0-9]*)"+"~" + @"""");
		// creating a list of lambdas that will control the substitution
		var tasks = new List<Action>();
		for (; m.Success; m=m.NextMatch())
		{
			var i = m.Index;
			var l = m.Length;
			var sign = m.Groups["sign"].Captures[0].Value == "+" ? 1 : -1;
			// Example: with GameTime.seconds at 1000, "~NOW-30~" gives 970.
			var t = DorvaDex.AbstractManagers.GameTime.seconds + (sign * long.Parse(m.Groups["seconds"].Captures[0].Value));
			// i, l and t are declared inside the loop, so each lambda keeps its own match's
			// values.
			tasks.Add(() => {
				line = line.Remove(i, l);
				line = line.Insert(i, t.ToString());
			});
		}

		// Working from the back to the front so removing characters doesn't blow out the indices
		for (int i=tasks.Count-1; i>=0; i--)
		{
			tasks[i]();
		}

		return line;
	}
}
