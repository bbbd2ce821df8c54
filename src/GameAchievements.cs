/*
 * Wraps the Reign ScoreManager for achievements. Init starts a chain of callbacks: creation, then
 * authentication, then fetching achievements into a dictionary keyed by ID. A failure at any step
 * logs the error and ends the chain. The reporting methods do nothing unless the player is
 * authenticated.
 */
using UnityEngine;
using System.Collections.Generic;
using Reign;

public static class GameAchievements
{
    static Dictionary<string, Achievement> Achievements = new Dictionary<string, Achievement>();

	public static void Init(ScoreDesc desc)
    {
        ScoreManager.Init(desc, createdCallback);
    }

    static void createdCallback(bool success, string errorMessage)
    {
        if (!success)
        {
            Debug.LogError(errorMessage);
            return;
        }
        else
        {
            ScoreManager.Authenticate(authenticateCallback);
        }
    }

    static void authenticateCallback(bool succeeded, string errorMessage)
    {
        Debug.Log("Authenticated: " + succeeded);

        if (!succeeded)
        {
            Debug.LogError(errorMessage);
        }
        else
        {
            ScoreManager.RequestAchievements(requestAchievementsCallback);
        }
    }

    static void requestAchievementsCallback(Achievement[] achievements, bool succeeded, string errorMessage)
    {
        if (succeeded)
        {
            for (int i = 0; i < achievements.Length; i++)
            {
                var achievement = achievements[i];
                // Dictionary.Add throws if an ID is already cached.
                Achievements.Add(achievement.ID, achievement);
            }
        }
        else
        {
            Debug.LogError(errorMessage);
        }
    }

    /// <summary>
    /// For a cached achievement that is not yet achieved, steps are added to the cached
    /// PercentComplete and that running total is reported. Achievements already achieved are
    /// skipped. Uncached IDs report steps on their own.
    /// </summary>
    public static void Increment(string id, float steps = 1)
    {
        if (ScoreManager.IsAuthenticated)
        {
            Achievement achievement;
            if (Achievements.TryGetValue(id, out achievement))
            {
                if (!achievement.IsAchieved)
                {
                    achievement.PercentComplete += steps;
                    ScoreManager.ReportAchievement(id, achievement.PercentComplete, null);
                }
            }
            else
            {
                ScoreManager.ReportAchievement(id, steps, null);
            }
        }
    }

    /// <summary>
    /// Sends the given value as the progress itself, with no accumulation.
    /// </summary>
    public static void Report(string id, float steps)
    {
        if (ScoreManager.IsAuthenticated)
        {
            ScoreManager.ReportAchievement(id, steps, null);
        }
    }

    public static void Unlock(string id)
    {
        if (ScoreManager.IsAuthenticated)
        {
            // Reports the achievement with a progress value of 1.
            ScoreManager.ReportAchievement(id, 1, null);
        }
    }
}
