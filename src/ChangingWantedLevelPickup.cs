using UnityEngine;

public class ChangingWantedLevelPickup : PickupBase
{
	public int LevelDelta = 1;

	protected override void OnPickedUp()
	{
		PoliceManager policeOfficer = MainGame.Instance.PoliceOfficer;
		int num = policeOfficer.WantedLevel + this.LevelDelta;
		if (num >= 1 && num <= policeOfficer.LevelUpScore.Length)
		{
			MainGame.Instance.PoliceOfficer.WantedLevel = num;
		}
	}
}
