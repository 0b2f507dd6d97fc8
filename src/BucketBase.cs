using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A group of saved values, stored on disk (PlayerPrefs, under the bucket key, as JSON) and, when
/// the bucket allows it, on the server. A bucket owns the parameter keys it adds in AddKeys; a
/// stored key may carry a suffix (key + subKey), and CutLegacyKey finds the owned key it starts with.
/// </summary>
public abstract class BucketBase {

  private Hashtable m_data = new Hashtable();
  private Hashtable m_dataBeforeServer = new Hashtable();
  private Dictionary<string, BucketBase> m_keyBucketDict = new Dictionary<string, BucketBase>();
  private bool m_recievedServerData;

  public abstract string GetBucketKey();

  /// <summary>
  /// Subclasses add their keys after this base call; the dictionary is kept to tell which keys
  /// belong to which bucket.
  /// </summary>
  public virtual void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
  {
    m_keyBucketDict = keyBucketDict;
  }

  public virtual bool GetAllowsCloudSave()
  {
    return true;
  }

  public bool ShouldSaveToCloud()
  {
    return GetAllowsCloudSave();
  }

  public Hashtable GetData()
  {
    return m_data;
  }

  public object GetValue(string key, object defaultValue, ref bool gotKey)
  {
    gotKey = m_data.ContainsKey(key);
    return gotKey ? m_data[key] : defaultValue;
  }

  /// <summary>
  /// A double from decoded JSON (legacy or server data) is kept as the int or float the getters expect.
  /// </summary>
  public void SetValue(string key, object value)
  {
    m_data[key] = Normalise(value);
  }

  public void DeleteKey(string key)
  {
    m_data.Remove(key);
  }

  public void DeleteAll()
  {
    m_data.Clear();
    PlayerPrefs.DeleteKey(GetBucketKey());
  }

  //DISK
  public void SaveToDisk()
  {
    PlayerPrefs.SetString(GetBucketKey(), JSON.JsonEncode(m_data));
  }

  public void LoadFromDisk()
  {
    m_data = new Hashtable();
    Hashtable stored = JSON.JsonDecode(PlayerPrefs.GetString(GetBucketKey(), string.Empty)) as Hashtable;
    if (stored != null) {
      foreach (DictionaryEntry entry in stored) {
        SetValue((string) entry.Key, entry.Value);
      }
    }
  }

  /// <summary>
  /// JSON gives every number as a double: whole numbers come back as the ints the setters store,
  /// others as floats.
  /// </summary>
  private static object Normalise(object value)
  {
    if (value is double) {
      double number = (double) value;
      if (number == Math.Floor(number) && number >= int.MinValue && number <= int.MaxValue) {
        return (int) number;
      }
      return (float) number;
    }
    return value;
  }

  //KEYS
  /// <summary>
  /// The longest key of this bucket that fullKey starts with, e.g. "ads_watched" for
  /// "ads_watched2"; null when this bucket owns none.
  /// </summary>
  public string CutLegacyKey(string fullKey)
  {
    string found = null;
    foreach (KeyValuePair<string, BucketBase> pair in m_keyBucketDict) {
      if (pair.Value == this && fullKey.StartsWith(pair.Key, StringComparison.Ordinal) && (found == null || pair.Key.Length > found.Length)) {
        found = pair.Key;
      }
    }
    return found;
  }

  /// <summary>
  /// Drops stored values whose key another bucket now owns (they were moved there).
  /// </summary>
  public void RemoveAnyOldKeys()
  {
    List<string> oldKeys = new List<string>();
    foreach (string key in m_data.Keys) {
      foreach (KeyValuePair<string, BucketBase> pair in m_keyBucketDict) {
        if (pair.Value != this && key.StartsWith(pair.Key, StringComparison.Ordinal) && CutLegacyKey(key) == null) {
          oldKeys.Add(key);
          break;
        }
      }
    }
    foreach (string key in oldKeys) {
      m_data.Remove(key);
    }
  }

  //SERVER
  public bool GetRecievedServerDataFlag()
  {
    return m_recievedServerData;
  }

  public void SetRecievedServerDataFlag(bool received)
  {
    m_recievedServerData = received;
  }

  /// <summary>
  /// The server's values replace the local ones; subclasses may then keep a local value that
  /// should win (CompareKeysGreater).
  /// </summary>
  public virtual void HandleBucketServerData(Hashtable data)
  {
    m_dataBeforeServer = new Hashtable(m_data);
    foreach (DictionaryEntry entry in data) {
      SetValue((string) entry.Key, entry.Value);
    }
  }

  /// <summary>
  /// Takes the values of the old single server blob whose keys this bucket owns.
  /// </summary>
  public virtual void HandleLegacyServerData(Hashtable data)
  {
    foreach (DictionaryEntry entry in data) {
      string key = entry.Key as string;
      if (key != null && CutLegacyKey(key) != null) {
        SetValue(key, entry.Value);
      }
    }
  }

  /// <summary>
  /// Keeps the local value of key + subKey when it was greater than the server's.
  /// </summary>
  protected void CompareKeysGreater(Hashtable data, string key, string subKey)
  {
    string combinedKey = key + subKey;
    if (!m_dataBeforeServer.ContainsKey(combinedKey)) {
      return;
    }
    object local = m_dataBeforeServer[combinedKey];
    if (!data.ContainsKey(combinedKey) || ToNumber(local) > ToNumber(data[combinedKey])) {
      m_data[combinedKey] = local;
    }
  }

  /// <summary>
  /// Longs are stored as text, so text is read as a number too.
  /// </summary>
  private static double ToNumber(object value)
  {
    double number;
    if (value is string) {
      return double.TryParse((string) value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out number) ? number : 0;
    }
    return value == null ? 0 : Convert.ToDouble(value);
  }
}
