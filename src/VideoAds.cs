/*
 * Shows the rewardedVideo placement when it is ready. Only when the viewer watches to the end does
 * it add VideoReward cash, record the time and show a message.
 */
using Reign;
using System;
using UnityEngine;
using UnityEngine.Advertisements;

public class VideoAds
{
	public const int VideoReward = 20;

	public static void ShowRewardedAd()
	{
		// If no ad is ready, nothing is shown and no callback runs.
		if (Advertisement.IsReady("rewardedVideo"))
		{
			ShowOptions showOptions = new ShowOptions {
				resultCallback = VideoAds.HandleShowResult
			};
			Advertisement.Show("rewardedVideo", showOptions);
		}
	}

	private static void HandleShowResult(ShowResult result)
	{
		switch (result)
		{
		case ShowResult.Finished:
			GameData.Money += VideoReward;
			GameData.LastSeeVideo = DateTime.Now;
			MessageBoxManager.Show("Congrats", string.Format("You got {0} cash", VideoReward));
			break;
		case ShowResult.Skipped:
			Debug.Log("The ad was skipped before reaching the end.");
			break;
		case ShowResult.Failed:
			Debug.LogError("The ad failed to be shown.");
			break;
		}
	}
}
