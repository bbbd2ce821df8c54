/*
 * Shares a screenshot of the game. Elements in DisableElements are hidden, the frame is captured,
 * the elements are shown again, and the image is shared with ShareString_Android as its text. The
 * file name used for sharing is deleted from persistent storage on quit.
 */
using Reign;
using System.Collections;
using UnityEngine;

public class ShareGame : MonoBehaviour
{
	public GameObject[] DisableElements;
	public string ShareString_iOS = string.Empty;
	public string ShareString_Android = string.Empty;

	public void Share()
	{
		base.StartCoroutine(this.ShareScreenShot());
	}

	private IEnumerator ShareScreenShot()
	{
		for (int i = 0; i < this.DisableElements.Length; i++)
		{
			this.DisableElements[i].SetActive(false);
		}
		// Waiting one frame, then for the end of the next, lets the hidden elements drop out of
		// the rendered image before capture.
		yield return null;
		yield return new WaitForEndOfFrame();
		ReignServices.CaptureScreenShot(this.OnScreenShotCaptured);
	}

	private void OnScreenShotCaptured(byte[] imageData)
	{
		for (int i = 0; i < this.DisableElements.Length; i++)
		{
			this.DisableElements[i].SetActive(true);
		}
		string shareString = this.ShareString_Android;
		SocialManager.Share(imageData, Application.productName + "_shareimage", shareString, Application.productName, shareString, SocialShareDataTypes.FileData);
	}

	public void OnApplicationQuit()
	{
		StreamManager.DeleteFile(Application.productName + "_shareimage", FolderLocations.Persistent, null);
	}
}
