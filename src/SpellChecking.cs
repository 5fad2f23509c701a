/*
 * Keeps two space-separated word lists in static strings and reports whether a word is in either
 * one by searching for it with a space on each side. Awake stores the component as the static
 * instance. InitDictionary relies on that instance when it gets an empty string, so Awake must run
 * first. Added words are appended with spaces around them, so lookups need no re-indexing.
 */
using UnityEngine;

//========================================================

[System.Serializable]
public class SettingData {
    public string name;
    public string description;
    public string value_type;
    public string values;
    public int id;
}

[System.Serializable]
public class RootSettings {
    public string group;
    public string group_info;
    public string group_members;
    public string root;
    public string stat;
    public string stat_info;
}

//========================================================
//========================================================

public class SpellChecking : MonoBehaviour {


    private static string pure_dictionary;
    private static string user_dict;

    public static SpellChecking instance;

    public TextAsset dictionary;

	//=========================================================

    public static void InitDictionary(string pure_string)
    {
        // An empty string loads the bundled text asset instead.
        if (pure_string.Length > 0)
            pure_dictionary = " " + pure_string;
        else {
            instance.LoadInternalDictionary();
        }

    }

    public static void InitUserDictionary(string dict)
    {
        // The trailing space lets the final word match the spaced search.
        user_dict = dict + " ";
    }

    public static void AddWordToUserDictionary(string word)
    {
            user_dict = user_dict +" "+ word +" "; 
    }

    public static void AddWordToDictionary(string word)
    {
        pure_dictionary = pure_dictionary + " " + word + " ";
    }

    //=========================================================

    public static bool CheckWord(string word)
    {
        if (pure_dictionary != null) {
            // Searching for "cat" matches only " cat ", not the "cat" inside " category ".
            int x = pure_dictionary.IndexOf(" " + word + " ");
            if (x > -1)
                return true;

        }

        // Reached when the main list is unset or lacks the word.
        return CheckUserWord(word);
    }

    public static bool CheckUserWord(string word)
    {
        if (user_dict != null) {
            int x = user_dict.IndexOf(" " + word + " ");
            if (x > -1)
                return true;
        }

        return false;
    }

    //=========================================================

    void Awake () {
        instance = this;
	}

    public void LoadInternalDictionary()
    {
            // The leading space lets the first word match the spaced search.
            pure_dictionary = " " + FileSaver.RemoveSpecialCharacters(dictionary.text);

            FileSaver.SaveLocalDictionary(dictionary.bytes);    

    }

}
