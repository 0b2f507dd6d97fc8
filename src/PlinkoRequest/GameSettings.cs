/*
 * Queues a GET request for the games-settings endpoint on the PlinkoServer singleton, cached to
 * disk under the object ID settings. The caller's options supply extra args, the request group and
 * the cache timeout, and the three callbacks pass through unchanged.
 */
using System.Collections;
using Evrario;
using PlinkoServerObject;

namespace PlinkoRequest
{
	public static class GameSettings
	{
		public static void RequestGameSettings(EvrarioRequests.BaseOptions options, System.Action<Hashtable> errorCallback, System.Action<ResponseObjectHandler> successCallback, System.Action<ResponseObjectHandler> cacheCallback)
		{
			Evrario.Request request = new Evrario.Request
			{
				method = "GET",
				endpoint = "games-settings",
				cacheToDisk = true,
				cacheObjectIDs = new System.String[]
				{
					"settings"
				}
			};

			options.UpdateArgs(request.requestData.args);

			PlinkoServer server = PlinkoServer.Instance;
			string requestGroupId = options.requestGroupId;
			server.QueueRequest(request, requestGroupId, errorCallback, successCallback, cacheCallback,
				options.cacheTimeOut);
		}
	}

}
