/*
 * Provides a central key-value save store. Each value goes to a bucket object that persists its
 * own share of the data, and PlayerPrefs serves as a read fallback for keys a bucket does not
 * hold. Init creates the buckets, maps every parameter key to its owning bucket, loads from disk
 * and, when an authenticated player exists, from the server; keys that no bucket claims go to the
 * default bucket. Static getters and setters forward to the singleton, which picks the bucket by
 * the main key and stores sub-keyed values under key plus sub-key. Loading also moves a legacy
 * JSON blob and strays in the default bucket into their proper buckets, while Save writes each
 * bucket to disk, flushes PlayerPrefs and can call the server hook.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Evrario;
using EvrarioObjects;
using Core;
using Core.Debugging;

namespace Core.Utils
{
  public class SaveDataManager : MonoSingleton<SaveDataManager> {

    private const string BUCKET_DEFAULT = "BUCKET_DEFAULT";
    /// <summary>
    /// PlayerPrefs key that holds the legacy save blob, a JSON object that is decoded into
    /// m_legacyData and deleted once it has been migrated.
    /// </summary>
    private string DISK_URI = "saveDataDisk";
    /// <summary>
    /// Holds the decoded legacy blob; it is only non-null between the read in LoadFromDisk and the
    /// end of FixUpLegacyData.
    /// </summary>
    protected Hashtable m_legacyData;
    /// <summary>
    /// Maps each parameter key registered by a bucket's AddKeys to the bucket that owns it.
    /// </summary>
    private Dictionary<string, BucketBase> m_keyBucketDict;
    /// <summary>
    /// Maps each bucket's own GetBucketKey value to the bucket; it is used to reject or replace
    /// duplicate buckets and to route server data.
    /// </summary>
    private Dictionary<string, BucketBase> m_storageKeyBucketDict;
    /// <summary>
    /// Holds every registered bucket in the order added; the disk, delete, legacy and old-key
    /// routines all walk this list.
    /// </summary>
    protected List<BucketBase> m_buckets;
    
    private BucketBase m_bucketDefault;

    /// <summary>
    /// When true, Save returns at once, so the saves made on pause and on quit are skipped as well.
    /// </summary>
    private bool m_dontSave=false;

    /// <summary>
    /// Write-only switch that is applied to the singleton instance; nothing in this class resets
    /// it.
    /// </summary>
    public static bool DontSave {
      set {
        MonoSingleton<SaveDataManager>.Instance.m_dontSave=value;
      }
    }

    //INIT

    protected override void Init () 
    {
      Debugger.Log("Load all (INIT)");

      // These collections must exist before CreateBuckets runs, because AddBucket writes into
      // them.
      m_buckets = new List<BucketBase>();
      m_keyBucketDict = new Dictionary<string, BucketBase>();
      m_storageKeyBucketDict = new Dictionary<string, BucketBase>();

      CreateBuckets();
      // This must run after every bucket is added, since only buckets already in m_buckets get
      // their keys registered; a bucket added later would have its keys fall through to the
      // default bucket.
      CreateBucketDictionary();

      // Loading needs the key map built above, because legacy entries and default-bucket entries
      // are re-routed through it.
      LoadFromDisk();

      if (MonoSingleton<PlayerHandler>.Instance.HasAuthPlayer()) {
        LoadFromServer();
      }
    }

    /// <summary>
    /// Overridable list of buckets; a subclass can add more here, or pass allowReplaceBucket to
    /// swap a bucket that shares a bucket key, before the key map is built.
    /// </summary>
    protected virtual void CreateBuckets()
    {
      m_bucketDefault = new BucketDefault();

      AddBucket (m_bucketDefault);
      AddBucket (new BucketAds());
      AddBucket (new BucketBank());
      AddBucket (new BucketThemeManager());
      AddBucket (new Core.XP.BucketXP());
      AddBucket (new BucketProducts());
      AddBucket (new BucketSpecialOffer());
    }

    /// <summary>
    /// Buckets are unique by GetBucketKey. A new key appends the bucket. A repeated key either
    /// replaces the old bucket, which moves the replacement to the end of m_buckets, or logs an
    /// error and drops the new bucket.
    /// </summary>
    protected void AddBucket(BucketBase bucket, bool allowReplaceBucket=false)
    {
      if (!m_storageKeyBucketDict.ContainsKey(bucket.GetBucketKey())) {
        m_buckets.Add(bucket);
        m_storageKeyBucketDict.Add(bucket.GetBucketKey(), bucket);
      } else if (allowReplaceBucket) {
        BucketBase old = m_storageKeyBucketDict[bucket.GetBucketKey()];
        m_buckets.Remove(old);
        m_buckets.Add(bucket);
        m_storageKeyBucketDict[bucket.GetBucketKey()] = bucket;
      } else {
        //shouldn't happen, error
        Debugger.Error ("AddBucket() - a buckeet is trying to be added with the same Key of another that has already been added, bucket key: "+bucket.GetBucketKey(), -1);
      }
    }

    private void CreateBucketDictionary()
    {
      foreach (BucketBase bucket in m_buckets) {
        bucket.AddKeys (m_keyBucketDict);
      }
    }

    /// <summary>
    /// An unknown key is not fatal: it logs a warning and resolves to the default bucket, so reads
    /// and writes on it still work.
    /// </summary>
    private BucketBase GetBucketForKey(string paramKey)
    {
      if (m_keyBucketDict.ContainsKey(paramKey)) {
        return m_keyBucketDict[paramKey];
      }

      Debugger.Warning ("Could not find bucket key for param key: "+paramKey+", adding to default bucket");
      return m_bucketDefault;
    }

    // GET DATA
    public static long GetLong(string key, long defaultValue=0)
    {
      // Each static accessor below forwards its arguments unchanged to the singleton instance.
      return MonoSingleton<SaveDataManager>.Instance.GetLongInternal(key, defaultValue);
    }

    public static long GetLong(string key, string subKey, long defaultValue=0)
    {
      return MonoSingleton<SaveDataManager>.Instance.GetLongInternal(key, subKey, defaultValue);
    }

    public static bool GetBool(string key, bool defaultValue=false)
    {
      return MonoSingleton<SaveDataManager>.Instance.GetBoolInternal(key, defaultValue);
    }

    public static bool GetBool(string key, string subKey, bool defaultValue=false)
    {
      return MonoSingleton<SaveDataManager>.Instance.GetBoolInternal(key, subKey, defaultValue);
    }

    public static float GetFloat(string key, float defaultValue=0f)
    {
      return MonoSingleton<SaveDataManager>.Instance.GetFloatInternal(key, defaultValue);
    }

    public static float GetFloat(string key, string subKey, float defaultValue=0f)
    {
      return MonoSingleton<SaveDataManager>.Instance.GetFloatInternal(key, subKey, defaultValue);
    }

    public static string GetString(string key, string defaultValue)
    {
      return MonoSingleton<SaveDataManager>.Instance.GetStringInternal(key, defaultValue);
    }

    public static string GetString(string key, string subKey, string defaultValue)
    {
      return MonoSingleton<SaveDataManager>.Instance.GetStringInternal(key, subKey, defaultValue);
    }

    public static int GetInt(string key, int defaultValue=0)
    {
      return MonoSingleton<SaveDataManager>.Instance.GetIntInternal(key, defaultValue);
    }

    public static int GetInt(string key, string subKey, int defaultValue=0)
    {
      return MonoSingleton<SaveDataManager>.Instance.GetIntInternal(key, subKey, defaultValue);
    }

    // SET DATA
    public static void SetBool(string key, bool value)
    {
      MonoSingleton<SaveDataManager>.Instance.SetBoolInternal(key, value);
    }

    public static void SetBool(string key, string subKey, bool value)
    {
      MonoSingleton<SaveDataManager>.Instance.SetBoolInternal (key, subKey, value);
    }

    public static void SetLong(string key, long value)
    {
      MonoSingleton<SaveDataManager>.Instance.SetLongInternal(key, value);
    }

    public static void SetLong(string key, string subKey, long value)
    {
      MonoSingleton<SaveDataManager>.Instance.SetLongInternal(key, subKey, value);
    }

    public static void SetFloat(string key, float value)
    {
      MonoSingleton<SaveDataManager>.Instance.SetFloatInternal(key, value);
    }

    public static void SetFloat(string key, string subKey, float value)
    {
      MonoSingleton<SaveDataManager>.Instance.SetFloatInternal(key, subKey, value);
    }

    public static void SetString(string key, string value)
    {
      MonoSingleton<SaveDataManager>.Instance.SetStringInternal(key, value);
    }

    public static void SetString(string key, string subKey, string value)
    {
      MonoSingleton<SaveDataManager>.Instance.SetStringInternal(key, subKey, value);
    }

    public static void SetInt(string key, int value)
    {
      MonoSingleton<SaveDataManager>.Instance.SetIntInternal(key, value);
    }

    public static void SetInt(string key, string subKey, int value)
    {
      MonoSingleton<SaveDataManager>.Instance.SetIntInternal(key, subKey, value);
    }

    //////////////////////////////////INTERNAL GETTERS AND SETTERS/////
    private bool GetBoolInternal(string key, bool defaultValue)
    {
      // Bools are stored as the ints 1 and 0, and only a stored 1 reads as true, so a stored 2
      // reads false; the default value is converted the same way before the lookup.
      return GetIntInternal(key, defaultValue?1:0) == 1;
    }

    private bool GetBoolInternal(string key, string subKey, bool defaultValue)
    {
      return GetIntInternal(key, subKey, defaultValue?1:0) == 1;
    }

    private float GetFloatInternal(string key, float defaultValue)
    {
      BucketBase bucket = GetBucketForKey(key);
      // The bucket's GetValue sets gotKey, which tells a stored value apart from the returned
      // default.
      bool gotKey = false;
      float value = Convert.ToSingle (bucket.GetValue(key, defaultValue, ref gotKey));

      //if we got nothing, check the player prefs, important for old installs to not lose any data
      if (!gotKey && PlayerPrefs.HasKey (key) ) {
        // PlayerPrefs is consulted only when the bucket lacks the key, so a value held in a bucket
        // always takes precedence.
        value = PlayerPrefs.GetFloat (key, defaultValue);
      }

      return value;
    }

    private float GetFloatInternal(string key, string subKey, float defaultValue)
    {
      BucketBase bucket = GetBucketForKey (key);
      // The bucket is chosen by key alone, but the value is kept under key and sub-key joined with
      // no separator; for example, key "stars" with sub-key "3" is stored as "stars3" in the
      // bucket that owns "stars".
      string combinedKey = key + subKey;
      bool gotKey = false;
      float value = Convert.ToSingle (bucket.GetValue (combinedKey, defaultValue, ref gotKey));
      
      //if we got nothing, check the player prefs, important for old installs to not lose any data
      if (!gotKey && PlayerPrefs.HasKey (combinedKey) ) {
        value = PlayerPrefs.GetFloat (combinedKey, defaultValue);
      }
      
      return value;
    }

    private string GetStringInternal(string key, string defaultValue)
    {
      BucketBase bucket = GetBucketForKey(key);
      bool gotKey = false;
      string value = (string) bucket.GetValue(key, defaultValue, ref gotKey);
      
      //if we got nothing, check the player prefs, important for old installs to not lose any data
      if (!gotKey && PlayerPrefs.HasKey (key) ) {
        value = PlayerPrefs.GetString (key, defaultValue);
      }
      
      return value;
    }

    private string GetStringInternal(string key, string subKey, string defaultValue)
    {
      BucketBase bucket = GetBucketForKey (key);
      string combinedKey = key + subKey;
      bool gotKey = false;
      string value = (string) bucket.GetValue (combinedKey, defaultValue, ref gotKey);
      
      //if we got nothing, check the player prefs, important for old installs to not lose any data
      if (!gotKey && PlayerPrefs.HasKey (combinedKey) ) {
        value = PlayerPrefs.GetString (combinedKey, defaultValue);
      }
      
      return value;
    }

    private int GetIntInternal(string key, int defaultValue)
    {
      BucketBase bucket = GetBucketForKey(key);
      bool gotKey = false;
      int value = (int) bucket.GetValue (key, defaultValue, ref gotKey);
      
      //if we got nothing, check the player prefs, important for old installs to not lose any data
      if (!gotKey && PlayerPrefs.HasKey (key) ) {
        value = PlayerPrefs.GetInt (key, defaultValue);
      }
      
      return value;
    }

    private int GetIntInternal(string key, string subKey, int defaultValue)
    {
      BucketBase bucket = GetBucketForKey (key);
      string combinedKey = key + subKey;
      bool gotKey = false;
      int value = (int) bucket.GetValue (combinedKey, defaultValue, ref gotKey);
      
      //if we got nothing, check the player prefs, important for old installs to not lose any data
      if (!gotKey && PlayerPrefs.HasKey (combinedKey) ) {
        value = PlayerPrefs.GetInt (combinedKey, defaultValue);
      }
      
      return value;
    }

    private long GetLongInternal(string key, long defaultValue)
    {
      BucketBase bucket = GetBucketForKey(key);
      
      //longs are saved as a string (due to issue with long decoding)
      bool gotKey = false;
      // The stored value may be a string, as SetLongInternal writes, or a number, for example from
      // migrated legacy data; both forms are handled below.
      System.Object valueObj = bucket.GetValue(key, defaultValue, ref gotKey);
      long value = 0;

      //if its a string, easy
      if (valueObj.GetType() == typeof(string)) {

        string valueString = (string)valueObj;
        // An unparsable string leaves value at 0 rather than defaultValue, because TryParse writes
        // 0 on failure.
        long.TryParse(valueString, out value);

      } else {
        // Convert.ToInt64 accepts any boxed numeric type, so a long default returned by the bucket
        // passes through unchanged.
        value = Convert.ToInt64(valueObj);
      }

      //if we got nothing, check the player prefs, important for old installs to not lose any data
      if (!gotKey && PlayerPrefs.HasKey (key) ) {
        // PlayerPrefs has no long type, so this fallback reads a string; if parsing fails, value
        // becomes 0.
        long.TryParse(PlayerPrefs.GetString (key, defaultValue.ToString()), out value);
      }
      
      return value;
    }

    private long GetLongInternal(string key, string subKey, long defaultValue)
    {
      BucketBase bucket = GetBucketForKey (key);
      string combinedKey = key + subKey;
      bool gotKey = false;
      System.Object valueObj = bucket.GetValue (combinedKey, defaultValue, ref gotKey);
      long value = 0;
      
      //if its a string, easy
      if (valueObj.GetType() == typeof(string)) {
        
        string valueString = (string)valueObj;
        long.TryParse(valueString, out value);
        
      } else {
        value = Convert.ToInt64(valueObj);
      }
      
      //if we got nothing, check the player prefs, important for old installs to not lose any data
      if (!gotKey && PlayerPrefs.HasKey (combinedKey) ) {
        long.TryParse(PlayerPrefs.GetString (combinedKey, defaultValue.ToString()), out value);
      }
      
      return value;
    }

    private void SetBoolInternal(string key, bool value)
    {
      // Bools are written as 1 or 0, which matches the int read in GetBoolInternal.
      SetValue (key, value?1:0);
    }

    private void SetBoolInternal(string key, string subKey, bool value)
    {
      SetValue (key, subKey, value?1:0);
    }

    private void SetFloatInternal(string key, float value)
    {
      SetValue (key, value);
    }
    
    private void SetFloatInternal(string key, string subKey, float value)
    {
      SetValue (key, subKey, value);
    }

    private void SetStringInternal(string key, string value)
    {
      SetValue (key, value);
    }

    private void SetStringInternal(string key, string subKey, string value)
    {
      SetValue (key, subKey, value);
    }

    private void SetLongInternal(string key, long value)
    {
      //if saved as an int, will not save after a certain size, caused issues with money for a little bit during dev
      string valueString = value.ToString();
      // Stored as decimal text so the whole long range round-trips, e.g. 5000000000 is kept as
      // "5000000000"; a JSON number beyond the int range would come back as a float.
      SetValue (key, valueString);
    }
    
    private void SetLongInternal(string key, string subKey, long value)
    {
      // Uses the same decimal-string storage as the single-key overload, but under key plus
      // sub-key.
      string valueString = value.ToString();
      SetValue (key, subKey, valueString);
    }

    private void SetIntInternal(string key, int value)
    {
      SetValue (key, value);
    }
    
    private void SetIntInternal(string key, string subKey, int value)
    {
      SetValue (key, subKey, value);
    }

    private void SetValue(string key, System.Object value)
    {
      Debugger.Log ("SetValue() - key: "+key);

      // Writing an unregistered key puts it in the default bucket; MoveStuffFromDefaultBucket
      // moves it out on a later load if some bucket has claimed it by then.
      BucketBase bucket = GetBucketForKey(key);
      bucket.SetValue(key, value);
    }

    private void SetValue(string key, string subKey, System.Object value)
    {
      Debugger.Log ("SetValue() - key: " + key);
      
      BucketBase bucket = GetBucketForKey(key);
      // The bucket is chosen by key alone and the value is stored under the concatenation, which
      // matches the sub-key getters.
      string combinedKey = key + subKey;
      bucket.SetValue (combinedKey, value);
    }

    public void Save(bool allowServerSave)
    {
      //SAVE - Save does a few things. First, it saves data to disk, and saves to the server (if possible)
      if (m_dontSave) { return; }
      Debugger.Log ("Save(), allowServerSave: "+allowServerSave);

      // Each bucket's disk save runs before PlayerPrefs.Save, so that flush also commits
      // PlayerPrefs changes made elsewhere, such as the legacy key deleted in FixUpLegacyData.
      SaveToDisk ();
      PlayerPrefs.Save ();

      //SERVER SAVE
      if (allowServerSave && MonoSingleton<PlayerHandler>.Instance != null && MonoSingleton<PlayerHandler>.Instance.HasAuthPlayer ()) {
        // A server save needs both the caller's consent and an authenticated player; otherwise
        // only the local save above happens.
        SaveToServer ();
      }
    }

    //DISK METHODS

    private void SaveToDisk()
    {
      foreach (BucketBase bucket in m_buckets) {
        bucket.SaveToDisk ();
      }
    }

    protected virtual void OnApplicationPause(bool pause){
      // Saves only when the app is paused, not when it resumes, then flushes the Server queue.
      if(pause){
        Save(true);
        Server.Instance.FlushQueue();
      }
    }

    protected virtual void OnApplicationQuit() {
      Save(true);
      Server.Instance.FlushQueue();
    }

    public static void DeleteKey(string key)
    {
      MonoSingleton<SaveDataManager>.Instance.DeleteKeyInternal(key);
    }

    private void DeleteKeyInternal(string key)
    {
      // Removes the key from its owning bucket, or from the default bucket, and also from
      // PlayerPrefs, so the read fallback cannot bring an old value back.
      BucketBase bucket = GetBucketForKey(key);
      bucket.DeleteKey (key);

      if (PlayerPrefs.HasKey (key)) {
        PlayerPrefs.DeleteKey (key);
      }
    }

    //Individually calls DeleteAll on all buckets
    public static void DeleteAll()
    {
      // this is because all code expects buckets to be initialized, we don't want it to crash on editor code during testing, and i figured this would be better than adding a game-mode for testing within SaveDataManager

      if (Application.isPlaying) {
        // In play mode each bucket clears itself; outside play mode the singleton is left
        // untouched and only PlayerPrefs is wiped.
        MonoSingleton<SaveDataManager>.Instance.DeleteAllInternal();
      } else {
        PlayerPrefs.DeleteAll();
      }

    }

    private void DeleteAllInternal()
    {
      foreach (BucketBase bucket in m_buckets) {
        bucket.DeleteAll ();
      }
    }

    protected void RemoveAnyOldKeys () 
    {
      foreach (BucketBase bucket in m_buckets) {
        bucket.RemoveAnyOldKeys ();
      }
    }

    private string CutLegacyKey(string fullKey)
    {
      // Asks each bucket except the default, in m_buckets order, to cut the key; the first
      // non-empty answer wins, and if no bucket answers, the full key is used as it is.
      string keyToUse = fullKey;

      foreach (BucketBase bucket in m_buckets) {
        if (bucket != m_bucketDefault) {
          string newKey = bucket.CutLegacyKey(fullKey);
          if (!string.IsNullOrEmpty(newKey)) {
            keyToUse = newKey;
            break;
          }
        }
      }

      return keyToUse;

    }

    //LOAD METHODS
    public void LoadFromDisk()
    {
      // LOAD LEGACY DATA

      string rawLegacyData = PlayerPrefs.GetString(DISK_URI);
      
      Debugger.Log("LoadFromDisk() legacy raw data: "+rawLegacyData);
      
      if (!string.IsNullOrEmpty(rawLegacyData)) {
        // A blob that does not decode to a JSON object leaves m_legacyData null, so the migration
        // step then has nothing to move.
        m_legacyData = JSON.JsonDecode(rawLegacyData) as Hashtable;
      }

      // LOAD BUCKETS

      foreach (BucketBase bucket in m_buckets) {
        // Buckets load first. The steps below then run in order: legacy entries move into buckets,
        // strays move out of the default bucket, old keys are dropped, and the migration hook runs
        // last on the tidied data.
        bucket.LoadFromDisk ();
      }
      
      FixUpLegacyData();
      MoveStuffFromDefaultBucket ();
      RemoveAnyOldKeys ();
      ProcessMigrationDataToMarket ();
    }

    /// <summary>
    /// Empty hook that runs at the end of every LoadFromDisk, after legacy migration and old-key
    /// removal.
    /// </summary>
    public virtual void ProcessMigrationDataToMarket()
    {

    }
    
    public void FixUpLegacyData()
    {

      // Each legacy entry is routed by the key that CutLegacyKey extracts, but it is stored under
      // its full original key.
      if (m_legacyData != null) {
        
        foreach (DictionaryEntry entry in m_legacyData) {
          
          string keyCombined = (string) entry.Key; 
          string keyToUse = CutLegacyKey (keyCombined);
          BucketBase bucket = GetBucketForKey (keyToUse);
          bucket.SetValue (keyCombined, entry.Value);
          
        }
      }

      // This runs even when no blob was found; deleting the key and clearing the field means each
      // blob is migrated only once.
      PlayerPrefs.DeleteKey (DISK_URI);
      m_legacyData = null;
    }

    //moves stuff only in the default bucket fitting the buckets, used for testing really now, dont need for live games

    private void MoveStuffFromDefaultBucket()
    {

      // Keys are collected here and deleted after the loop, so the default bucket is not changed
      // while its data is being enumerated.
      List<string> keysToRemove = new List<string>();

      //for each set of keys in the default bucket
      foreach (DictionaryEntry entry in m_bucketDefault.GetData()) {

        string keyCombined = (string) entry.Key; 
        string keyToUse = CutLegacyKey (keyCombined);

        // Only entries whose cut key belongs to a registered bucket are moved, under their full
        // key; all other entries stay in the default bucket.
        if (m_keyBucketDict.ContainsKey(keyToUse)) {

          BucketBase bucket = m_keyBucketDict[keyToUse];
          bucket.SetValue (keyCombined, entry.Value);
          keysToRemove.Add (keyCombined);

        }      
      }

      //remove keys
      foreach (string key in keysToRemove) {
        m_bucketDefault.DeleteKey (key);
      }
    }

    //SERVER METHODS

    protected void HandleBucketServerData (Hashtable data, string bucketKey)
    {
      Debugger.Log ("HandleBucketServerData");

      // Server data is routed by bucket storage key, not by parameter key; an unknown bucket key
      // only logs an error.
      if (m_storageKeyBucketDict.ContainsKey (bucketKey)) {
        BucketBase bucket = m_storageKeyBucketDict [bucketKey];
        bucket.HandleBucketServerData (data);
      } else {
        Debugger.Error ("HandleBucketServerData() - failed to get bucket for key: "+bucketKey);
      }

      // Old keys are pruned across all buckets even when no bucket matched.
      RemoveAnyOldKeys ();
    }

    protected void HandleLegacyServerData (Hashtable data)
    {
      // Every bucket receives the whole legacy table and takes its own entries; the result is then
      // pruned and written to disk, with no PlayerPrefs flush and no server save.
      foreach (BucketBase bucket in m_buckets) {
        bucket.HandleLegacyServerData (data);
      }
      RemoveAnyOldKeys ();
      SaveToDisk ();
    }

    /// <summary>
    /// Empty hook for subclasses; Init calls it without a callback when an authenticated player
    /// exists.
    /// </summary>
    public virtual void LoadFromServer(Action finishLoadCallback=null)
    {
    }

    /// <summary>
    /// Empty hook; Save calls it only when a server save is allowed and the player is
    /// authenticated.
    /// </summary>
    protected virtual void SaveToServer ()
    {
    }
  }
}
