using System;
using System.Collections;
using Evrario;

namespace EvrarioRequests
{
	/// <summary>
	/// The product catalogue: the answer's hits are the products, its helpers the special offers.
	/// </summary>
	public static class ProductRequests
	{
		public class GetProductsOptions : BaseOptions
		{
		}

		public static void GetProducts(GetProductsOptions options, CacheSearchCriteria cacheSearch, Action<Hashtable> errorCallback,
			Action<ResponseObjectHandler> successCallback, Action<ResponseObjectHandler> cacheCallback)
		{
			options.Queue("GET", "products", errorCallback, successCallback, cacheCallback, cacheSearch);
		}
	}
}
