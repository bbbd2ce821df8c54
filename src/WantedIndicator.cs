/*
 * Shows a progress indicator while the police are busting the player. Start subscribes to the
 * police events that show or hide it, and Update copies BustedProgress into it each frame while
 * that value is above zero.
 */
using UnityEngine;

public class WantedIndicator : MonoBehaviour
{
	private PoliceManager police;
	public MaterialUI.ProgressIndicator Indicator;

	public float Progress
	{
		get
		{
			return this.police.BustedProgress;
		}
	}

	public void Start()
	{
		// MainGame.Instance must already hold the police manager when Start runs.
		this.police = MainGame.Instance.PoliceOfficer;
		this.police.OnBusting.AddListener(this.ShowIndicator);
		this.police.OnBustFailed.AddListener(this.HideIndicator);
		this.police.OnBusted.AddListener(this.HideIndicator);
	}

	private void Update()
	{
		if (this.police != null && this.police.BustedProgress > 0f)
		{
			this.Indicator.SetProgress(this.police.BustedProgress, true);
		}
	}

	private void ShowIndicator()
	{
		this.Indicator.gameObject.SetActive(true);
	}

	private void HideIndicator()
	{
		this.Indicator.gameObject.SetActive(false);
	}
}
