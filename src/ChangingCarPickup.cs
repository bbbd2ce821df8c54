/*
 * On pickup, switches to a random car from ChangeableCars and, after Duration seconds, back to the
 * saved GameData.Car.
 */
using MovementEffects;
using System;
using System.Collections.Generic;
using UnityEngine;

public class ChangingCarPickup : PickupBase
{
	public string[] ChangeableCars;
	public float Duration = 30f;

	protected override void OnPickedUp()
	{
		Timing.RunCoroutine(this.ChangeCar(), Segment.SlowUpdate);
	}

	private IEnumerator<float> ChangeCar()
	{
		// The int overload of Range excludes its upper bound, so every index can be picked; the
		// array needs at least one entry.
		MainGame.Instance.SwitchCar(this.ChangeableCars[UnityEngine.Random.Range(0, this.ChangeableCars.Length)]);
		yield return Timing.WaitForSeconds(this.Duration);
		MainGame.Instance.SwitchCar(GameData.Car);
	}
}
