// Stand-in for the Reign plug-in (platform services): a local achievements service, an app store
// that answers unpaid, message boxes in the log, a blank screenshot and files in the persistent folder.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Reign
{
    public delegate void CreatedScoreAPICallbackMethod(bool success, string errorMessage);
    public delegate void AuthenticateCallbackMethod(bool succeeded, string errorMessage);
    public delegate void RequestAchievementsCallbackMethod(Achievement[] achievements, bool succeeded, string errorMessage);
    public delegate void ReportAchievementCallbackMethod(bool succeeded, string errorMessage);

    [Serializable]
    public class ScoreDesc
    {
        public string[] AchievementIDs;
    }

    public class Achievement
    {
        public string ID;
        public float PercentComplete;
        public bool IsAchieved;
    }

    public static class ScoreManager
    {
        public static bool SignInAvailable = true;
        public static readonly List<KeyValuePair<string, float>> Reports = new List<KeyValuePair<string, float>>();
        private static readonly Dictionary<string, float> progress = new Dictionary<string, float>();
        private static ScoreDesc desc;

        public static bool IsAuthenticated { get; private set; }

        public static void Init(ScoreDesc desc, CreatedScoreAPICallbackMethod callback)
        {
            ScoreManager.desc = desc;
            IsAuthenticated = false;
            callback(desc != null, desc != null ? null : "No ScoreDesc");
        }

        public static void Authenticate(AuthenticateCallbackMethod callback)
        {
            // Succeeds at once, with no sign-in screen, whenever Init got a ScoreDesc and
            // SignInAvailable is true. Reign signs the user in through the platform's game
            // service.
            IsAuthenticated = desc != null && SignInAvailable;
            callback(IsAuthenticated, IsAuthenticated ? null : "Sign-in refused");
        }

        public static void RequestAchievements(RequestAchievementsCallbackMethod callback)
        {
            Achievement[] achievements = Array.ConvertAll(desc.AchievementIDs, id =>
            {
                float percent;
                progress.TryGetValue(id, out percent);
                return new Achievement { ID = id, PercentComplete = percent, IsAchieved = percent >= 100f };
            });
            callback(achievements, true, null);
        }

        public static void ReportAchievement(string achievementID, float percentComplete, ReportAchievementCallbackMethod callback)
        {
            Reports.Add(new KeyValuePair<string, float>(achievementID, percentComplete));
            progress[achievementID] = percentComplete;
            if (callback != null)
            {
                callback(true, null);
            }
        }
    }

    public delegate void InAppPurchaseCreatedCallbackMethod(bool succeeded);
    public delegate void InAppPurchaseGetProductInfoCallbackMethod(InAppPurchaseInfo[] priceInfos, bool succeeded);
    public delegate void InAppPurchaseBuyCallbackMethod(string inAppID, string receipt, bool succeeded);

    [Serializable]
    public class InAppPurchaseDesc
    {
        public InAppPurchaseID[] Android_GooglePlay_InAppIDs;
    }

    [Serializable]
    public class InAppPurchaseID
    {
        public string ID;
        public decimal Price;
        public string CurrencySymbol;

        public InAppPurchaseID()
        {
        }

        public InAppPurchaseID(string id, decimal price, string currencySymbol)
        {
            ID = id;
            Price = price;
            CurrencySymbol = currencySymbol;
        }
    }

    public class InAppPurchaseInfo
    {
        public string ID;
        public string FormattedPrice;
    }

    public class InAppPurchaseAPI
    {
        private readonly InAppPurchaseDesc desc;

        public InAppPurchaseAPI(InAppPurchaseDesc desc)
        {
            this.desc = desc;
        }

        public void GetProductInfo(InAppPurchaseGetProductInfoCallbackMethod callback)
        {
            callback(Array.ConvertAll(desc.Android_GooglePlay_InAppIDs,
                id => new InAppPurchaseInfo { ID = id.ID, FormattedPrice = id.CurrencySymbol + id.Price }), true);
        }

        /// <summary>
        /// Pays only when NextBuyPaid was set, and clears it after one call. No store dialog opens,
        /// whereas Reign's Buy goes through the platform store.
        /// </summary>
        public void Buy(string inAppID, InAppPurchaseBuyCallbackMethod callback)
        {
            bool paid = InAppPurchaseManager.NextBuyPaid;
            InAppPurchaseManager.NextBuyPaid = false;
            callback(inAppID, paid ? "receipt-" + inAppID : null, paid);
        }

        public int GetAppIndexForAppID(string appID)
        {
            return Array.FindIndex(desc.Android_GooglePlay_InAppIDs, id => id.ID == appID);
        }
    }

    public static class InAppPurchaseManager
    {
        public static bool NextBuyPaid;
        public static bool Available = true;

        public static InAppPurchaseAPI MainInAppAPI { get; private set; }

        public static void Init(InAppPurchaseDesc desc, InAppPurchaseCreatedCallbackMethod callback)
        {
            MainInAppAPI = new InAppPurchaseAPI(desc);
            callback(Available);
        }
    }

    public enum MessageBoxTypes
    {
        Ok,
        YES_NO
    }

    public enum MessageBoxResult
    {
        OK,
        Cancel
    }

    public delegate void MessageBoxCallback(MessageBoxResult result);

    public static class MessageBoxManager
    {
        private static MessageBoxCallback pending;

        public static void Show(string title, string message)
        {
            Show(title, message, MessageBoxTypes.Ok, null);
        }

        /// <summary>
        /// Logs instead of opening a native message box, and keeps only the latest callback until
        /// Answer is called. Reign shows the box and calls back when the user taps a button.
        /// </summary>
        public static void Show(string title, string message, MessageBoxTypes type, MessageBoxCallback callback)
        {
            Debug.Log("MessageBox (" + type + ") " + title + ": " + message);
            if (callback != null)
            {
                pending = callback;
            }
        }

        public static void Answer(MessageBoxResult result)
        {
            MessageBoxCallback callback = pending;
            pending = null;
            if (callback != null)
            {
                callback(result);
            }
        }
    }

    public static class ReignServices
    {
        public delegate void CaptureScreenShotCallbackMethod(byte[] data);

        /// <summary>
        /// Always returns the same fixed image instead of the screen that Reign captures.
        /// </summary>
        public static void CaptureScreenShot(CaptureScreenShotCallbackMethod callback)
        {
            // A 1x1 white PNG.
            callback(Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAAAAAA6fptVAAAACklEQVR4nGP4DwABAQEAsTj2FAAAAABJRU5ErkJggg=="));
        }
    }

    public enum SocialShareDataTypes
    {
        FileData
    }

    public static class SocialManager
    {
        /// <summary>
        /// Writes the data to a file and logs it, instead of opening the platform's share sheet as
        /// Reign does.
        /// </summary>
        public static void Share(byte[] data, string dataFilename, string text, string title, string desc, SocialShareDataTypes type)
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, dataFilename), data);
            Debug.Log("Shared " + dataFilename + ": " + title + " - " + text);
        }
    }

    public enum FolderLocations
    {
        Persistent
    }

    public delegate void StreamDeleteCallbackMethod(bool succeeded);

    public static class StreamManager
    {
        public static void DeleteFile(string fileName, FolderLocations folderLocation, StreamDeleteCallbackMethod callback)
        {
            string path = Path.Combine(Application.persistentDataPath, fileName);
            bool existed = File.Exists(path);
            if (existed)
            {
                File.Delete(path);
            }
            if (callback != null)
            {
                callback(existed);
            }
        }
    }
}
