using BGC.Audio;
using BGC.Scripting;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The clip player of the scene that plays continuous background noise.
/// </summary>
public class PreBuiltNoise : MonoBehaviour
{
	[SerializeField] private BGCClipPlayer continuousClipPlayer;

	private static PreBuiltNoise instance;

	public static BGCClipPlayer ContinuousClipPlayer => instance.continuousClipPlayer;

	private void Awake()
	{
		instance = this;
	}
}

/// <summary>
/// Shows the progress of the running battery on its Text.
/// </summary>
public class ProgressBarUI : MonoBehaviour
{
	public void ApplyConfiguration(GlobalRuntimeContext scriptContext)
	{
		// The progress comes from the battery run; the script context sets nothing of it.
		GetComponent<Text>().text = $"Stage {BatteryManager.StageNumber} of {BatteryManager.StageCount}";
	}
}

public class LocalizedText : MonoBehaviour
{
	public void SetText(string text)
	{
		GetComponent<Text>().text = text;
	}
}

public class LocalizedButton : MonoBehaviour
{
	public void SetText(string text)
	{
		GetComponentInChildren<Text>().text = text;
	}
}
