using System;
using System.Collections;
using Evrario;

namespace EvrarioRequests
{
	/// <summary>
	/// The caller's options of a request; subclasses add their own args in UpdateArgs.
	/// </summary>
	public class BaseOptions
	{
		/// <summary>
		/// How old, in milliseconds, a cached answer may be and still be the answer; 0 asks the server.
		/// </summary>
		public int cacheTimeOut;
		/// <summary>
		/// The request group to queue in; null for the default group.
		/// </summary>
		public string requestGroupId;

		public virtual void UpdateArgs(Hashtable args)
		{
		}

		/// <summary>
		/// Queues a request with these options' args, group and cache time-out.
		/// </summary>
		internal void Queue(string method, string endpoint, Action<Hashtable> errorCallback, Action<ResponseObjectHandler> successCallback,
			Action<ResponseObjectHandler> cacheCallback = null, CacheSearchCriteria hitCacheSearch = null)
		{
			Request request = new Request { method = method, endpoint = endpoint, hitCacheSearch = hitCacheSearch };
			UpdateArgs(request.requestData.args);
			Server.Instance.QueueRequest(request, requestGroupId, errorCallback, successCallback, cacheCallback, cacheTimeOut);
		}
	}
}
