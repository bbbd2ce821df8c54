/*
 * Decides when the player is arrested. Every frame it rebuilds AllCops from all PursuitAI objects.
 * While a functional cop is within BustDistance of MainGame's player and the player lacks
 * Invincible, BustedProgress rises toward 1 over BustTime seconds. OnBusting fires when a rise
 * starts from 0. OnBustFailed fires when contact is lost with some progress made, and progress
 * resets to 0. OnBusted fires once at 1, after which progress stays frozen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class PoliceManager : MonoBehaviour
{
    public int WantedLevel = 1;
    public int[] LevelUpScore;
    public List<Transform> AllCops = new List<Transform>();
    public float BustedProgress;
    public float BustDistance = 5f;
    public float BustTime = 3f;

    public UnityEvent OnBusting = new UnityEvent();
    public UnityEvent OnBustFailed = new UnityEvent();
    public UnityEvent OnBusted = new UnityEvent();

    private bool busted;

    private void Update()
    {
        AllCops.Clear();
        foreach (PursuitAI cop in FindObjectsOfType<PursuitAI>())
        {
            AllCops.Add(cop.transform);
        }

        if (busted)
        {
            return;
        }

        if (!IsCopNearPlayer())
        {
            if (BustedProgress > 0f)
            {
                BustedProgress = 0f;
                OnBustFailed.Invoke();
            }
            return;
        }

        if (BustedProgress == 0f)
        {
            OnBusting.Invoke();
        }
        // With BustTime 3 at 60 frames a second, each frame adds 1/180 (about 0.0056), so 180
        // frames of contact, or 3 s, reach 1. Min keeps the value from passing 1.
        BustedProgress = Mathf.Min(1f, BustedProgress + Time.deltaTime / BustTime);
        if (BustedProgress >= 1f)
        {
            busted = true;
            OnBusted.Invoke();
        }
    }

    private bool IsCopNearPlayer()
    {
        GameObject player = MainGame.Instance.Player;
        if (player.GetComponent<Invincible>() != null)
        {
            return false;
        }
        foreach (Transform cop in AllCops)
        {
            if (cop.GetComponent<CharacterStatus>().Functional
                && Vector3.Distance(cop.position, player.transform.position) <= BustDistance)
            {
                return true;
            }
        }
        return false;
    }
}
