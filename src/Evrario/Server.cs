using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Core.Debugging;
using Core.Utils;
using UnityEngine;

namespace Evrario
{
	/// <summary>
	/// The client of the game server, whose base URL is WWW.ServerUrl (the setting PLINKO_SERVER_URL).
	/// Requests wait in a queue per request group and go out one at a time in each group; requests
	/// that need a player wait until there is one. Answers are built into server objects through
	/// ServerObjectFactory, and a known object is only replaced by one that IsNewer. GET answers are
	/// cached: within the caller's cacheTimeOut the cached answer is the answer, otherwise an older
	/// one goes to the cache callback while the server is asked.
	/// </summary>
	public class Server : MonoSingleton<Server>
	{
		private const string CACHE_FILE = "server_cache.json";
		private const string DEFAULT_GROUP = "default";

		private class QueuedRequest
		{
			public Request request;
			public string cacheKey;
			public Action<Hashtable> errorCallback;
			public Action<ResponseObjectHandler> successCallback;
			public WWW www;
		}

		private class CacheEntry
		{
			public long time;
			public bool toDisk;
			public Hashtable response;
		}

		private readonly Dictionary<string, List<QueuedRequest>> m_groups = new Dictionary<string, List<QueuedRequest>>();
		private readonly Dictionary<string, CacheEntry> m_cache = new Dictionary<string, CacheEntry>();
		private readonly Dictionary<string, ServerObjectBase> m_objects = new Dictionary<string, ServerObjectBase>();
		/// <summary>
		/// Answers from the cache, handed out on the next frame as server answers are.
		/// </summary>
		private readonly List<Action> m_cacheAnswers = new List<Action>();

		public AuthDetails AuthDetails { get; private set; }

		private static string CachePath => Path.Combine(Application.persistentDataPath, CACHE_FILE);

		protected override void Init()
		{
			AuthDetails = new AuthDetails(NewAuthPlayer);
			RegisterServerObjects();
			LoadCache();
		}

		/// <summary>
		/// Registers the server object types with ServerObjectFactory.
		/// </summary>
		public virtual void RegisterServerObjects()
		{
		}

		/// <summary>
		/// A new player got its auth: the cached answers were for the one before.
		/// </summary>
		protected virtual void NewAuthPlayer()
		{
			Debugger.Log("New auth player " + AuthDetails.authPlayerId, Debugger.Channel.Evrario);
			m_cache.Clear();
			m_objects.Clear();
			WriteOutCache();
		}

		/// <summary>
		/// True when the server is not on this machine.
		/// </summary>
		public bool IsCurrentEnvironmentLive()
		{
			return !new Uri(WWW.ServerUrl).IsLoopback;
		}

		/// <param name="cacheTimeOut">How old, in milliseconds, a cached answer may be and still be the answer.</param>
		public void QueueRequest(Request request, string requestGroupId, Action<Hashtable> errorCallback,
			Action<ResponseObjectHandler> successCallback, Action<ResponseObjectHandler> cacheCallback, int cacheTimeOut)
		{
			QueuedRequest queued = new QueuedRequest
			{
				request = request,
				cacheKey = request.method + " " + request.endpoint.TrimStart('/') + Query(request.requestData.args),
				errorCallback = errorCallback,
				successCallback = successCallback
			};

			CacheEntry cached;
			if (request.method == "GET" && m_cache.TryGetValue(queued.cacheKey, out cached))
			{
				if (Date.GetEpochTimeMills() - cached.time < cacheTimeOut)
				{
					m_cacheAnswers.Add(() => Answer(successCallback, cached.response, request, true));
					return;
				}
				if (cacheCallback != null)
				{
					m_cacheAnswers.Add(() => Answer(cacheCallback, cached.response, request, true));
				}
			}

			string group = string.IsNullOrEmpty(requestGroupId) ? DEFAULT_GROUP : requestGroupId;
			if (!m_groups.ContainsKey(group))
			{
				m_groups[group] = new List<QueuedRequest>();
			}
			m_groups[group].Add(queued);
		}

		/// <summary>
		/// Sends every queued request now, without waiting for the ones before it in its group.
		/// </summary>
		public void FlushQueue()
		{
			foreach (List<QueuedRequest> group in m_groups.Values)
			{
				foreach (QueuedRequest queued in group)
				{
					if (queued.www == null && CanSend(queued))
					{
						Send(queued);
					}
				}
			}
		}

		/// <summary>
		/// Writes the cached answers of the requests marked cacheToDisk to the device.
		/// </summary>
		public void WriteOutCache()
		{
			Hashtable file = new Hashtable();
			foreach (KeyValuePair<string, CacheEntry> entry in m_cache)
			{
				if (entry.Value.toDisk)
				{
					file[entry.Key] = new Hashtable { { "time", entry.Value.time }, { "response", entry.Value.response } };
				}
			}
			File.WriteAllText(CachePath, JSON.JsonEncode(file));
		}

		private void LoadCache()
		{
			Hashtable file = File.Exists(CachePath) ? JSON.JsonDecode(File.ReadAllText(CachePath)) as Hashtable : null;
			if (file == null)
			{
				return;
			}
			foreach (DictionaryEntry entry in file)
			{
				Hashtable saved = (Hashtable)entry.Value;
				m_cache[(string)entry.Key] = new CacheEntry { time = (long)(double)saved["time"], toDisk = true, response = (Hashtable)saved["response"] };
			}
		}

		protected override void Update()
		{
			base.Update();
			List<Action> answers = new List<Action>(m_cacheAnswers);
			m_cacheAnswers.Clear();
			foreach (Action answer in answers)
			{
				answer();
			}

			foreach (List<QueuedRequest> group in m_groups.Values.ToList())
			{
				// Answers are handed out in queue order, also when FlushQueue sent a group at once.
				while (group.Count > 0 && group[0].www != null && group[0].www.isDone)
				{
					QueuedRequest done = group[0];
					group.RemoveAt(0);
					Receive(done);
				}
				if (group.Count > 0 && group[0].www == null && CanSend(group[0]))
				{
					Send(group[0]);
				}
			}
		}

		private bool CanSend(QueuedRequest queued)
		{
			return !queued.request.requiresAuth || !string.IsNullOrEmpty(AuthDetails.authToken);
		}

		private void Send(QueuedRequest queued)
		{
			Request request = queued.request;
			string url = WWW.ServerUrl + "/" + request.endpoint.TrimStart('/');
			Dictionary<string, string> headers = new Dictionary<string, string> { { "Content-Type", "application/json" } };
			if (!string.IsNullOrEmpty(AuthDetails.authToken))
			{
				headers["X-Player-Id"] = AuthDetails.authPlayerId;
				headers["X-Auth-Token"] = AuthDetails.authToken;
			}

			Debugger.Log(request.method + " " + url, Debugger.Channel.Evrario);
			if (request.method == "GET")
			{
				queued.www = new WWW(url + Query(request.requestData.args), null, headers);
			}
			else
			{
				queued.www = new WWW(url, Encoding.UTF8.GetBytes(JSON.JsonEncode(request.requestData.args)), headers);
			}
		}

		/// <summary>
		/// The args as a query string, sorted; a list goes as its items joined by commas.
		/// </summary>
		private static string Query(Hashtable args)
		{
			List<string> pairs = new List<string>();
			foreach (DictionaryEntry arg in args)
			{
				IEnumerable list = arg.Value as IEnumerable;
				string value = list != null && !(arg.Value is string)
					? string.Join(",", list.Cast<object>())
					: Convert.ToString(arg.Value, CultureInfo.InvariantCulture);
				pairs.Add(Uri.EscapeDataString((string)arg.Key) + "=" + Uri.EscapeDataString(value));
			}
			pairs.Sort(StringComparer.Ordinal);
			return pairs.Count == 0 ? "" : "?" + string.Join("&", pairs);
		}

		private void Receive(QueuedRequest queued)
		{
			string wwwError = queued.www.error;
			Hashtable data = JSON.JsonDecode(queued.www.text) as Hashtable;
			if (wwwError != null || data == null)
			{
				// Error callbacks read "code" as an int: the server's code, else the HTTP status, else 0
				// when the server was not reached.
				int status;
				Hashtable error = new Hashtable();
				error["code"] = data != null && data["code"] is double ? (int)(double)data["code"]
					: wwwError != null && int.TryParse(wwwError.Split(' ')[0], out status) ? status : 0;
				error["status"] = data != null && data["status"] is string ? (string)data["status"] : wwwError ?? "unreadable answer";
				Debugger.Warning(queued.request.method + " " + queued.request.endpoint + " failed: " + error["code"] + " " + error["status"], Debugger.Channel.Evrario);
				if (queued.errorCallback != null)
				{
					queued.errorCallback(error);
				}
				return;
			}

			if (queued.request.method == "GET")
			{
				m_cache[queued.cacheKey] = new CacheEntry { time = Date.GetEpochTimeMills(), toDisk = queued.request.cacheToDisk, response = data };
			}
			Answer(queued.successCallback, data, queued.request, false);
		}

		private void Answer(Action<ResponseObjectHandler> callback, Hashtable data, Request request, bool fromCache)
		{
			List<ServerObjectBase> hits = Build(data["hits"] as ArrayList);
			CacheSearchCriteria search = request.hitCacheSearch;
			if (fromCache && request.cacheObjectIDs != null)
			{
				hits.RemoveAll(hit => Array.IndexOf(request.cacheObjectIDs, hit.objectID) < 0);
			}
			if (fromCache && search != null)
			{
				hits.RemoveAll(hit => !search.type.IsInstanceOfType(hit));
			}
			if (!fromCache && search != null && search.includeInServerResponse)
			{
				hits.AddRange(m_objects.Values.Where(known => search.type.IsInstanceOfType(known) && !hits.Contains(known)).ToList());
			}

			ResponseObjectHandler response = new ResponseObjectHandler(data, hits, Build(data["helpers"] as ArrayList));
			if (callback != null)
			{
				callback(response);
			}
		}

		/// <summary>
		/// Builds the objects of decoded JSON objects; a known object stays unless the new one IsNewer,
		/// and then takes the new one's values, so that whoever holds it sees the change.
		/// </summary>
		private List<ServerObjectBase> Build(ArrayList list)
		{
			List<ServerObjectBase> objects = new List<ServerObjectBase>();
			foreach (Hashtable data in list ?? new ArrayList())
			{
				ServerObjectBase obj = ServerObjectFactory.Create(data);
				ServerObjectBase known = null;
				if (obj.objectID != null)
				{
					m_objects.TryGetValue(obj.objectID, out known);
				}

				if (obj.IsNewer(known))
				{
					if (known != null && known.GetType() == obj.GetType())
					{
						known.CopyFrom(obj);
						obj = known;
					}
					if (obj.objectID != null)
					{
						m_objects[obj.objectID] = obj;
					}
					objects.Add(obj);
				}
				else if (known != null)
				{
					objects.Add(known);
				}
			}
			return objects;
		}
	}
}
