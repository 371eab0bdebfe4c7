/*
 * Loads localized strings from a Resources text asset named after the system language, falling
 * back to English, and serves them formatted by key. Each line is split on '=' and kept only when
 * it yields exactly two parts. Get loads the table on first use.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Collections.Generic;

namespace Ixritra {
    public class I18n {

        static IDictionary<string, string> strings;

        private static string DefaultLanguage = SystemLanguage.English.ToString();

        public static void LoadSystemLanguage() {
            strings = new Dictionary<string, string>();
            TextAsset bindata = Resources.Load<TextAsset>("I18n/" + Application.systemLanguage.ToString());
            if (bindata == null) {
                bindata = Resources.Load<TextAsset>("I18n/" + DefaultLanguage);
            }

            StringReader reader = new StringReader(bindata.text);

            string line;
            while((line = reader.ReadLine()) != null) {
                string[] parts = line.Split('=');
                if (parts.Length == 2) {
                    // Dictionary.Add throws on a repeated key, so each key may appear only once
                    // per file.
                    strings.Add(parts[0], parts[1]);
                }
            }

        }

        public static string Get(string key, params object[] formatParameters) {
            if (strings == null) {
                LoadSystemLanguage();
            }
            if (strings.ContainsKey(key)) {
                // Stored values are string.Format patterns; an unknown key is logged and returned
                // unchanged.
                return string.Format (strings [key], formatParameters);
            }
            Debug.LogWarning("Could not fin i18n key: " + key);
            return key;
        }
    }
}
