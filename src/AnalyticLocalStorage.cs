/*
 * Keeps analytics event batches on disk until a user ID is available, then sends them. SaveEvents
 * writes each queue as a numbered JSON page and keeps the page count in PlayerPrefs. Init must run
 * first so that the count survives restarts. GotUserID sends and deletes each page that still
 * exists, then resets the count to zero.
 */
using EvrarioRequests;
using System.Collections;
using System.IO;
using UnityEngine;

public class AnalyticLocalStorage
{
    private const string PREFS_KEY = "num_analytics_pages";
    private const string SAVE_FILE = "cached_analytics_";

    /// <summary>
    /// Pages are numbered from 0 to m_numPages - 1, so this is also the index of the next page to
    /// write.
    /// </summary>
    private int m_numPages;

    public void Init()
    {
        m_numPages = PlayerPrefs.GetInt(PREFS_KEY, 0);
    }

    public void SaveEvents(ArrayList eventQueue)
    {
        var json = JSON.JsonEncode(eventQueue);
        // For example, with m_numPages at 2 the page is written to cached_analytics_2 under the
        // persistent data path.
        var path = Path.Combine(Application.persistentDataPath, (SAVE_FILE + m_numPages));

        File.WriteAllText(path, json);

        m_numPages++;
        // The new count is stored right after the write so that a later Init can find this page.
        PlayerPrefs.SetInt(PREFS_KEY, m_numPages);
    }

    public void GotUserID()
    {
        Core.Debugging.Debugger.Log("AnalyticLocalStorage GotUserID()", (int)SharedSystems.Systems.ANALYTICS);

        for(int i = 0; i < m_numPages; i++)
        {
            var path = Path.Combine(Application.persistentDataPath, (SAVE_FILE + i));
            // Missing pages are skipped, and the count is still reset below.
            if (File.Exists(path))
            {
                Core.Debugging.Debugger.Log("AnalyticLocalStorage GotUserID() start send page: " + i, (int)SharedSystems.Systems.ANALYTICS);

                var json = File.ReadAllText(path);
                var arrayList = JSON.JsonDecode(json) as ArrayList;
                var options = new EvrarioAnalytics.AnalyticsOptions(new ArrayList(arrayList), false);
                EvrarioAnalytics.Send(options, null, null);

                File.Delete(path);
                Core.Debugging.Debugger.Log("AnalyticLocalStorage GotUserID() success send page: " + i, (int)SharedSystems.Systems.ANALYTICS);
            }
        }

        PlayerPrefs.SetInt(PREFS_KEY, 0);
        m_numPages = 0;

        Core.Debugging.Debugger.Log("AnalyticLocalStorage GotUserID() done m_numPages: " + m_numPages, (int)SharedSystems.Systems.ANALYTICS);
    }
}
