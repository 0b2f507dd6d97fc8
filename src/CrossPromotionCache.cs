/*
 * Keeps a disk-saved list of video URLs with a last-request timestamp and a file format, downloads
 * each new URL's video into persistent storage, and hands back the local file path when it exists.
 * Init must run first: it loads the JSON list, then drops entries older than the expiry window and
 * deletes their files. CacheVideo records and saves an entry before its download coroutine
 * finishes, so an entry can exist without a file; GetVideo covers this by checking the file and
 * falling back to the URL. A failed download removes the entry again, and changes are written back
 * by rewriting the whole list file.
 */
using System;
using Core.Debugging;
using Core.Utils;
using Evrario;
using EvrarioObjects;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

// Handles cached videos. Deletes outdated videos on Init.
public class CrossPromotionCache
{
    /// <summary>
    /// One cache entry; timeStamp is in Date.GetEpochTime units, which the expiry check compares
    /// against a value in seconds, and format is the extension used in the stored file name.
    /// </summary>
    [Serializable]
    private struct CPCacheData
    {
        public string URL;
        public long timeStamp;
        public string format;
    }
    /// <summary>
    /// Wrapper object, because JsonUtility serializes an object at the top level rather than a bare
    /// list.
    /// </summary>
    [Serializable]
    private class CPCacheList
    {
        public List<CPCacheData> items = new List<CPCacheData>();
    }
    private long m_expireTimeSeconds;
    /// <summary>
    /// Floor for the expiry window: 3 days is 259200 seconds.
    /// </summary>
    private const long MIN_EXPIRE_TIME_SECONDS = 3 * 24 * 60 * 60;
    private const string LIST_PATH = "/crossPromoCachedList";
    /// <summary>
    /// The MD5 hash follows directly, so a file is named like
    /// crossPromoCachedVideo&lt;hash&gt;.mp4.
    /// </summary>
    private const string VIDEO_PATH = "/crossPromoCachedVideo";
    /// <summary>
    /// CacheVideo adds a URL only when IsVideoCached finds no entry for it.
    /// </summary>
    private List<CPCacheData> m_knowUrls = new List<CPCacheData>();
    public void Init()
    {
        LoadListFromDisk();
        CleanOutDates();
	}
    private void CleanOutDates()
    {
        CalculateExpireDate();
        bool hasRemovals = false;
        // Walks backwards so a removal does not shift entries that are still to be visited.
        for (int i = m_knowUrls.Count - 1; i >= 0; i--)
        {
            CPCacheData data = m_knowUrls[i];
            long elapsed = Date.GetEpochTime() - data.timeStamp;
            if (elapsed > m_expireTimeSeconds)
            {
                Debugger.Log("Video expired, delete: " + data.URL, LogFilter.Addons);
                // The file goes before the entry, since DeleteFromDisk finds the path and format
                // through the list.
                DeleteFromDisk(data.URL);
                m_knowUrls.Remove(data);
                hasRemovals = true;
            }
        }
        if (hasRemovals)
        {
            SaveListToDisk();
        }
    }
    private void CalculateExpireDate()
    {
        GameSettings settings = MonoSingleton<GameSettingsManager>.Instance.GetGameSettings();
        GameSettings.CrossPromotionSettings cpSettings = settings.crossPromotionSettings;
        // For example, 86400000 ms gives 86400 s (one day), which is then raised to 259200.
        m_expireTimeSeconds = cpSettings.videoCacheExpireTime / 1000; // Milliseconds to seconds
        if (m_expireTimeSeconds < MIN_EXPIRE_TIME_SECONDS)
        {
            m_expireTimeSeconds = MIN_EXPIRE_TIME_SECONDS;
        }
    }
    private void PrintKnowUrls()
    {
        string log = "know URLS\n";
        for (int i=0; i<m_knowUrls.Count; i++)
        {
            log += m_knowUrls[i].URL + " - " + m_knowUrls[i].timeStamp + "\n";
        }
        Debugger.Log(log, LogFilter.Addons);
    }
    public void CacheVideo(string url)
    {
        if (string.IsNullOrEmpty(url))
            return;

        // For a known URL only its timestamp is refreshed, which restarts its expiry; nothing is
        // downloaded again.
        if (IsVideoCached(url, true))
            return;

        Debugger.Log("Download and cache video " + url, LogFilter.Addons);
        // The format is the extension of the URL's file name, for example "clip.mp4?v=2" gives
        // "mp4"; a name without one gives none.
        string format = Path.GetExtension(url.Split('?', '#')[0]).TrimStart('.');
        CPCacheData data = new CPCacheData();
        data.timeStamp = Date.GetEpochTime();
        data.URL = url;
        data.format = format;
        // Until the download completes, GetVideo finds this entry but no file, so it returns the
        // URL.
        m_knowUrls.Add(data);
        SaveListToDisk();
        MonoSingleton<CrossPromotionManager>.Instance.StartCoroutine(DownloadVideo(url, format));
    }
    IEnumerator DownloadVideo(string url, string format)
    {
        WWW www = new WWW(url);
        // Polls once per frame until the request ends.
        while (!www.isDone) { yield return null; }
        if (string.IsNullOrEmpty(www.error))
        {
            string path = ComposeVideoPath(url, format);
            // The whole response body is written at once, replacing any file already at that path.
            File.WriteAllBytes(path, www.bytes);
            Debugger.Log("Video downloaded and saved in " + path, LogFilter.Addons);
        }
        else
        {
            Debugger.Log("Video failed to download " + url, LogFilter.Addons);
            // Dropping the entry lets a later CacheVideo call for the same URL start a new
            // download.
            RemoveUrlFromCachedList(url);
        }
    }

    // Returns the path to cached video. If url was not cached, return url.
    public string GetVideo(string url)
    {
        if (IsVideoCached(url))
        {
            string path = GetVideoPath(url);
            if (File.Exists(path))
            {
                return path;
            }
        }
        return url;
    }
    private bool IsVideoCached(string url, bool updateTimeStamp = false)
    {
        for (int i=0; i<m_knowUrls.Count; i++)
        {
            CPCacheData data = m_knowUrls[i];
            if (data.URL == url)
            {
                if (updateTimeStamp)
                {
                    Debugger.Log("Updated video time stamp :" + url, LogFilter.Addons);
                    // data is a copy of the struct, so the change only sticks once it is written
                    // back into the list.
                    data.timeStamp = Date.GetEpochTime();
                    m_knowUrls[i] = data;
                    SaveListToDisk();    
                }
                return true;
            }
        }
        return false;
    }
    private string GetVideoPath(string url)
    {
        for (int i = 0; i < m_knowUrls.Count; i++)
        {
            CPCacheData data = m_knowUrls[i];
            if (data.URL == url)
            {
                return ComposeVideoPath(data.URL, data.format);
            }
        }
        return null; // Must assume video has been deleted or does not exists
    }
    private string ComposeVideoPath(string url, string format)
    {
        // The hash covers the full URL, query included, so two URLs that differ only in their
        // query get separate files.
        string hash = url.CalculateMD5Hash();
        return Application.persistentDataPath + VIDEO_PATH + hash + "." + format;
    }
    private void RemoveUrlFromCachedList(string url)
    {
        for (int i = 0; i < m_knowUrls.Count; i++)
        {
            CPCacheData data = m_knowUrls[i];
            if (data.URL == url)
            {
                m_knowUrls.Remove(data);
            }
        }
        SaveListToDisk();
    }
    private void DeleteFromDisk(string url)
    {
        if (IsVideoCached(url))
        {
            string path = GetVideoPath(url);
            if (File.Exists(path))
            {
                Debugger.Log("Deleted cached video " + path, LogFilter.Addons);
                File.Delete(path);
            }
        }
    }
    private void LoadListFromDisk()
    {
        string path = Application.persistentDataPath + LIST_PATH;
        if (File.Exists(path))
        {
            try
            {
                // If the file is missing or unreadable, m_knowUrls stays as it was, which is empty
                // on the first Init.
                CPCacheList list = JsonUtility.FromJson<CPCacheList>(File.ReadAllText(path));
                if (list != null && list.items != null)
                {
                    m_knowUrls = list.items;
                }
            }
            catch (Exception)
            {
                // An unreadable list is ignored and rebuilt on the next save.
            }
        }
    }
    private void SaveListToDisk()
    {
        CPCacheList list = new CPCacheList();
        // The live list itself is serialized, so the file is replaced with every current entry.
        list.items = m_knowUrls;
        File.WriteAllText(Application.persistentDataPath + LIST_PATH, JsonUtility.ToJson(list));
    }
}
