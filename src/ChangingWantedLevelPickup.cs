/*
 * Shifts the wanted level by LevelDelta only when the result stays within 1 to
 * LevelUpScore.Length; for example, 5 plus 1 with a length of 5 is ignored.
 */
using UnityEngine;

public class ChangingWantedLevelPickup : PickupBase
{
	public int LevelDelta = 1;

	protected override void OnPickedUp()
	{
		PoliceManager policeOfficer = MainGame.Instance.PoliceOfficer;
		int level = policeOfficer.WantedLevel + this.LevelDelta;
		if (level >= 1 && level <= policeOfficer.LevelUpScore.Length)
		{
			MainGame.Instance.PoliceOfficer.WantedLevel = level;
		}
	}
}
