/*
 * Queues a GET request for the levels endpoint on the PlinkoServer singleton with disk caching.
 * Unlike the settings request it names no cache object IDs and passes the caller's
 * CacheSearchCriteria instead; options add args, the request group and the cache timeout.
 */
using System.Collections;
using Evrario;
using PlinkoServerObject;

namespace PlinkoRequests
{
	public static class LevelRequest
	{
		public static void GetLevels(EvrarioRequests.BaseOptions options, CacheSearchCriteria cacheSearch,
			System.Action<Hashtable> errorCallback, System.Action<ResponseObjectHandler> successCallback, System.Action<ResponseObjectHandler> cacheCallback)
		{
			Evrario.Request request = new Evrario.Request
			{
				method = "GET",
				endpoint = "/pancake/levels",
				cacheToDisk = true,
				hitCacheSearch = cacheSearch
			};

			options.UpdateArgs(request.requestData.args);

			PlinkoServer server = PlinkoServer.Instance;
			string requestGroupId = options.requestGroupId;
			server.QueueRequest(request, requestGroupId, errorCallback, successCallback, cacheCallback, options.cacheTimeOut);
		}
	}
}
