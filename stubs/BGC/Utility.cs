// Stand-ins for the maker's small BGC.IO, BGC.Utility and BGC.Users helpers.
using System.IO;
using System.Linq;
using UnityEngine;

namespace BGC.IO
{
	public static class FilePath
	{
		/// <summary>Replaces each character a file name cannot hold; an empty result gives the fallback.</summary>
		public static string SanitizeForFilename(string name, char replacement, string fallback)
		{
			char[] invalid = Path.GetInvalidFileNameChars();
			string sanitized = new string((name ?? "").Select(c => invalid.Contains(c) ? replacement : c).ToArray()).Trim();
			return sanitized == "" ? fallback : sanitized;
		}
	}
}

namespace BGC.Utility
{
	public static class Epoch
	{
		private static readonly double startTime = System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0;

		/// <summary>Seconds since 1970. It follows Time.time, which the host advances, so the two clocks agree.</summary>
		public static double Time => startTime + UnityEngine.Time.time;
	}
}

namespace BGC.Users
{
	public class PlayerData
	{
		public static PlayerData GlobalData { get; } = new PlayerData();

		public bool IsLocked { get; set; }

		/// <summary>Writes the player data to the data folder.</summary>
		public static void Save()
		{
			File.WriteAllText(Path.Combine(Application.persistentDataPath, "PlayerData.json"),
				new LightJson.JsonObject { { "IsLocked", GlobalData.IsLocked } }.ToString());
		}
	}
}
