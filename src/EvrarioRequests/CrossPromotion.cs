using System;
using System.Collections;
using Evrario;

namespace EvrarioRequests
{
	/// <summary>
	/// The player's cross-promotion ads. The answer's hits are the ads (CrossPromotionAd), its helpers
	/// their locations (CrossPromotionLocationInfo).
	/// </summary>
	public static class CrossPromotion
	{
		/// <summary>
		/// A cached answer goes to cacheCallback at once while the server is asked again.
		/// </summary>
		public static void RequestCrossPromotion(BaseOptions options, Action<Hashtable> errorCallback, Action<ResponseObjectHandler> successCallback, Action<ResponseObjectHandler> cacheCallback)
		{
			Request request = new Request { endpoint = "cross-promotion", cacheToDisk = true };
			options.UpdateArgs(request.requestData.args);
			Server.Instance.QueueRequest(request, options.requestGroupId, errorCallback, successCallback, cacheCallback, options.cacheTimeOut);
		}
	}
}
