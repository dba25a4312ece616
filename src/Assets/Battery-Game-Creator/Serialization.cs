using System.Collections.Generic;
using System.IO;
using System.Linq;
using LightJson;
using Stimuli;
using UnityEngine;

public enum SaveDataResult
{
	SavedNew,
	SavedOverwrite,
	OverwriteQuery,
	OverwriteLocked
}

namespace Serialization
{
	/// <summary>
	/// Batteries, one JSON file each in the Batteries folder of the data folder.
	/// </summary>
	public static class BatterySerialization
	{
		private const string FOLDER = "Batteries";

		public static List<string> GetBatteryNames() => DataFolder.GetNames(FOLDER);

		/// <returns>The battery, or null when there is none of that name.</returns>
		public static BatteryInfo GetBattery(string name)
		{
			JsonObject data = DataFolder.Read(FOLDER, name);
			return data == null ? null : new BatteryInfo(data);
		}

		public static void SaveBattery(BatteryInfo battery) => DataFolder.Write(FOLDER, battery.name, battery.Serialize());
	}

	/// <summary>
	/// Shared assessments, one JSON file each in the SharedAssessments folder of the data folder.
	/// </summary>
	public static class AssessmentSerialization
	{
		private const string FOLDER = "SharedAssessments";

		public static List<string> GetSharedAssessmentNames() => DataFolder.GetNames(FOLDER);

		/// <returns>The shared assessment, or null when there is none of that name.</returns>
		public static AssessmentInfo GetSharedAssessment(string name)
		{
			JsonObject data = DataFolder.Read(FOLDER, name);
			return data == null ? null : new AssessmentInfo(data, false);
		}

		public static SaveDataResult AddSharedAssessment(AssessmentInfo assessment, bool overwrite)
		{
			bool exists = DataFolder.Read(FOLDER, assessment.Name) != null;
			if (exists && !overwrite)
			{
				return SaveDataResult.OverwriteQuery;
			}

			DataFolder.Write(FOLDER, assessment.Name, assessment.Serialize());
			return exists ? SaveDataResult.SavedOverwrite : SaveDataResult.SavedNew;
		}
	}

	internal static class DataFolder
	{
		private static string GetPath(string folder, string name) => Path.Combine(Application.persistentDataPath, folder, name + ".json");

		public static List<string> GetNames(string folder)
		{
			string path = Path.Combine(Application.persistentDataPath, folder);
			return !Directory.Exists(path) ? new List<string>() :
				Directory.GetFiles(path, "*.json").Select(Path.GetFileNameWithoutExtension).OrderBy(x => x).ToList();
		}

		public static JsonObject Read(string folder, string name)
		{
			string path = GetPath(folder, name);
			return File.Exists(path) ? JsonValue.Parse(File.ReadAllText(path)).AsJsonObject : null;
		}

		public static void Write(string folder, string name, JsonObject data)
		{
			Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, folder));
			File.WriteAllText(GetPath(folder, name), data.ToString());
		}
	}
}
