using System.Collections;

namespace Evrario
{
	/// <summary>
	/// One call to the game server, queued with Server.QueueRequest.
	/// </summary>
	public class Request
	{
		/// <summary>
		/// "GET" (the args go in the query) or "POST" (the args go as a JSON body).
		/// </summary>
		public string method = "GET";
		/// <summary>
		/// The path under the server's base URL, with or without a leading slash.
		/// </summary>
		public string endpoint;
		public RequestData requestData = new RequestData();
		/// <summary>
		/// The answer is kept in the cache that WriteOutCache writes to disk.
		/// </summary>
		public bool cacheToDisk;
		/// <summary>
		/// When set, an answer from the cache holds only the hits with these object ids.
		/// </summary>
		public string[] cacheObjectIDs;
		/// <summary>
		/// When set, an answer from the cache holds only the hits of its type.
		/// </summary>
		public CacheSearchCriteria hitCacheSearch;
		/// <summary>
		/// The request waits in the queue until there is a player to send it for.
		/// </summary>
		public bool requiresAuth = true;
	}

	public class RequestData
	{
		public Hashtable args = new Hashtable();
	}
}
