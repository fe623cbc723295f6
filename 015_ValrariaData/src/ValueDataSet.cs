/*
 * Stores named dictionaries of three shapes: name to value, name to a list of values, and name to
 * an inner dictionary. Each shape has its own list plus a map from name to list index. An Add
 * stores the caller's dictionary reference at the next index, and a name that is already present
 * is ignored, so the first dictionary added under a name is kept. Each Get looks up the index and
 * returns that same reference, or null for an unknown name.
 */
using System;
using System.Collections.Generic;

public class ValueDataSet {
    //Dictionaries that contain single values
    private List<Dictionary<string, string>> listSingleValueDictionaries;
    /// <summary>
    /// Each stored index equals the list's Count at the time of the add, and the class has no
    /// removal, so every index stays valid.
    /// </summary>
    private Dictionary<string, int> nameToSingleValueDictionary;
    //Dictionaries that contain single row of multiple values
    private List<Dictionary<string, List<string>>> listSingleRowDictionaries;
    private Dictionary<string, int> nameToSingleRowDictionary;
    //Dictionaries that contain table of multiple rows and multiple values
    private List<Dictionary<string, Dictionary<string, string>>> twoLevelDictionaries;
    private Dictionary<string, int> nameToTwoLevelDictionaries;

    public ValueDataSet() {
        //Dictionaries that contain single values
        listSingleValueDictionaries = new List<Dictionary<string, string>>();
        nameToSingleValueDictionary = new Dictionary<string, int>();
        //Dictionaries that contain single row of multiple values
        listSingleRowDictionaries = new List<Dictionary<string, List<string>>>();
        nameToSingleRowDictionary = new Dictionary<string, int>();
        //Dictionaries that contain table of multiple rows and multiple values
        twoLevelDictionaries = new List<Dictionary<string, Dictionary<string, string>>>();
        nameToTwoLevelDictionaries = new Dictionary<string, int>();
    }

    /// <summary>
    /// Example: adding "A" and then "B" stores them at 0 and 1; adding "A" again changes nothing
    /// and raises no error. A null name throws from ContainsKey.
    /// </summary>
    public void AddSingleValueDictionary(string dictionaryName, Dictionary<string, string> dictionary) {
        if (!nameToSingleValueDictionary.ContainsKey(dictionaryName)) {
            nameToSingleValueDictionary.Add(dictionaryName, listSingleValueDictionaries.Count);
            listSingleValueDictionaries.Add(dictionary);
        }
    }
    /// <summary>
    /// Returns the stored reference itself, so the caller's later edits to it show up for every
    /// reader.
    /// </summary>
    public Dictionary<string, string> GetSingleValueDictionary(string dictionaryName) {
        if (nameToSingleValueDictionary.ContainsKey(dictionaryName)) {
            int index = nameToSingleValueDictionary[dictionaryName];
            return listSingleValueDictionaries[index];
        }
        return null;
    }

    /// <summary>
    /// Follows the same first-wins rule as AddSingleValueDictionary, but for list-valued
    /// dictionaries.
    /// </summary>
    public void AddSingleRowDictionary(string dictionaryName, Dictionary<string, List<string>> dictionary) {
        if (!nameToSingleRowDictionary.ContainsKey(dictionaryName)) {
            nameToSingleRowDictionary.Add(dictionaryName, listSingleRowDictionaries.Count);
            listSingleRowDictionaries.Add(dictionary);
        }
    }
    public Dictionary<string, List<string>> GetSingleRowDictionary(string dictionaryName) {
        if (nameToSingleRowDictionary.ContainsKey(dictionaryName)) {
            int index = nameToSingleRowDictionary[dictionaryName];
            return listSingleRowDictionaries[index];
        }
        return null;
    }

    /// <summary>
    /// Follows the same first-wins rule, but for two-level dictionaries.
    /// </summary>
    public void AddTwoLevelDictionary(string dictionaryName, Dictionary<string, Dictionary<string, string>> dictionary) {
        if (!nameToTwoLevelDictionaries.ContainsKey(dictionaryName)) {
            nameToTwoLevelDictionaries.Add(dictionaryName, twoLevelDictionaries.Count);
            twoLevelDictionaries.Add(dictionary);
        }
    }
    /// <summary>
    /// Returns null when the name was never added, so callers must check before indexing.
    /// </summary>
    public Dictionary<string, Dictionary<string, string>> GetTwoLevelDictionary(string dictionaryName) {
        if (nameToTwoLevelDictionaries.ContainsKey(dictionaryName)) {
            int index = nameToTwoLevelDictionaries[dictionaryName];
            return twoLevelDictionaries[index];
        }
        return null;
    }
}
