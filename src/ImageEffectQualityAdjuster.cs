/*
 * At start this logs hardware details, picks quality level 0, 1 or 2 from a hardware-per-pixel
 * score, then disables any TiltShift component on this object.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class ImageEffectQualityAdjuster : MonoBehaviour
{
	void Start() {
		Debug.Log(
			"\nSystem Memory: " + SystemInfo.systemMemorySize + 
			"\nGraphic Device: " + SystemInfo.graphicsDeviceName + "(" + SystemInfo.graphicsDeviceVersion + ")" +
			"\nGraphic Memory: " + SystemInfo.graphicsMemorySize +
			"\nGraphic Max TexSize: " + SystemInfo.maxTextureSize +
			"\nProcessor Count: " + SystemInfo.processorCount);

		// Integer division truncates. For example, 2048 MB and 4 cores at 1920x1080 give 8192 /
		// 2073600 = 0, so level 0 is chosen.
		int score = SystemInfo.graphicsMemorySize * SystemInfo.processorCount / (Screen.width * Screen.height);

		if (score >= 2)
			QualitySettings.SetQualityLevel(2);
		else if (score >= 1)
			QualitySettings.SetQualityLevel(1);
		else
			QualitySettings.SetQualityLevel(0);

		Debug.LogFormat("Quality: {0}", QualitySettings.GetQualityLevel());

		SetComponentActive<TiltShift>(false);
	}

	private void SetComponentActive<T>(bool active) where T : UnityEngine.Behaviour
	{
		var component = GetComponent<T>();
		
		// If the component is absent, nothing happens.
		if (component)
			component.enabled = active;
	}
}
