// Stand-in for NGUI's Localization (with the game's Get(key, languageIndex)): answers each key from the
// language file Resources/<language>.txt beside the program (`key = value` lines), or with the key
// itself where that file has no such key.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class Localization : MonoBehaviour
{
    const string PrefsKey = "Language";
    static Localization mInstance;

    /// <summary>The languages set on the component, in the order of the game's GameLanguage.</summary>
    public string[] languages = { "English", "Japanese", "zh_HanS", "zh_HanT", "Korean" };

    string mLanguage;
    Dictionary<string, Dictionary<string, string>> mTables = new Dictionary<string, Dictionary<string, string>>();

    /// <summary>The scene's Localization; where there is none, one is made and kept across scenes.</summary>
    public static Localization instance
    {
        get
        {
            if (mInstance == null)
            {
                GameObject go = new GameObject("Localization");
                DontDestroyOnLoad(go);
                mInstance = go.AddComponent<Localization>();
            }
            return mInstance;
        }
    }

    void Awake()
    {
        mInstance = this;
    }

    /// <summary>
    /// The language in use, kept in the player's preferences for the next start (the first of
    /// `languages` until one is chosen). A change sends OnLocalize(this) to every object.
    /// </summary>
    public string currentLanguage
    {
        get
        {
            if (string.IsNullOrEmpty(mLanguage))
            {
                mLanguage = PlayerPrefs.GetString(PrefsKey);
                if (string.IsNullOrEmpty(mLanguage))
                {
                    mLanguage = languages[0];
                }
            }
            return mLanguage;
        }
        set
        {
            if (value == currentLanguage)
            {
                return;
            }
            mLanguage = value;
            PlayerPrefs.SetString(PrefsKey, value);
            HashSet<GameObject> told = new HashSet<GameObject>();
            foreach (MonoBehaviour mb in FindObjectsOfType(typeof(MonoBehaviour)))
            {
                if (told.Add(mb.gameObject))
                {
                    mb.gameObject.SendMessage("OnLocalize", this, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }

    public string Get(string key)
    {
        return Lookup(currentLanguage, key);
    }

    /// <summary>The key in the language at that index of `languages`.</summary>
    public string Get(string key, int languageIndex)
    {
        return Lookup(languages[languageIndex], key);
    }

    string Lookup(string language, string key)
    {
        Dictionary<string, string> table;
        if (!mTables.TryGetValue(language, out table))
        {
            table = new Dictionary<string, string>();
            string path = Path.Combine(AppContext.BaseDirectory, "Resources", language + ".txt");
            if (File.Exists(path))
            {
                foreach (string line in File.ReadAllLines(path))
                {
                    int eq = line.IndexOf('=');
                    if (eq > 0)
                    {
                        table[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
                    }
                }
            }
            mTables[language] = table;
        }
        string value;
        return table.TryGetValue(key, out value) ? value : key;
    }
}
