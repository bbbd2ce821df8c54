// Stand-in for the SmartLocalization plug-in: looks texts up in Resources/Language.en.txt (key=value lines).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace SmartLocalization
{
    public class LanguageManager
    {
        private static LanguageManager instance;
        private readonly Dictionary<string, string> texts = new Dictionary<string, string>();

        public static LanguageManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new LanguageManager();
                }
                return instance;
            }
        }

        /// <summary>
        /// Always reads the English file, whatever the device language. The real LanguageManager
        /// loads the chosen language and can switch it.
        /// </summary>
        private LanguageManager()
        {
            foreach (string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", "Language.en.txt")))
            {
                int separator = line.IndexOf('=');
                if (separator > 0)
                {
                    texts[line.Substring(0, separator)] = line.Substring(separator + 1);
                }
            }
        }

        public string GetTextValue(string key)
        {
            string value;
            if (!texts.TryGetValue(key, out value))
            {
                Debug.LogWarning("No text for key: " + key);
            }
            return value;
        }
    }
}
