/*
 * Holds the step codes of one XML element as comma-separated text and derives trimmed arrays from
 * it, either the whole list or the part starting at a given code. List stays null until
 * GenerateBitmaskList is called.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;


[System.Serializable]
public class BitmaskList
{
    string[] _list;

    #region Properties
    [XmlText]
    public string StringValue { get; set; }
    public string[] List { get { return _list; } }
    #endregion

    #region Private methods

    private string[] GetBitmaskArray()
    {
        return StringValue.Split(',');
    }

    #endregion

    #region Class methods

    public void GenerateBitmaskList(string bitmask)
    {
        _list = RemoveUntilInstallationBitmask(GetBitmaskArray(), bitmask);
    }

    /// <summary>
    /// Trimming comes first so that IndexOf can match exactly. For "CIF, START, CHECK_DOC" and
    /// "START", index is 1 and length 2, giving ["START", "CHECK_DOC"]. The code must be present:
    /// IndexOf otherwise returns -1 and Array.Copy rejects the negative index.
    /// </summary>
    string[] RemoveUntilInstallationBitmask(string[] fullList, string installationBitmask)
    {
        TrimArray(fullList);
        int index = Array.IndexOf(fullList, installationBitmask);        
        int length = fullList.Length - index;
        string[] subArray = new string[length];

        Array.Copy(fullList, index, subArray, 0, length);

        return subArray;
    }
   
    /// <summary>
    /// Returns a fresh split of the raw text each time, trimmed as List is.
    /// </summary>
    public string[] GetFullBitmaskList()
    {
        string[] values = StringValue.Split(',');
        TrimArray(values);

        return values;
    }

    /// <summary>
    /// Trims in place, so the caller's array itself is changed.
    /// </summary>
    void TrimArray(string[] srcArray)
    {
        for(int i =0; i < srcArray.Length; i++)
        {
            srcArray[i] = srcArray[i].Trim();
        }
    }

    #endregion
}
