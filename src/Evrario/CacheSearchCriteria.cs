using System;

namespace Evrario
{
	/// <summary>
	/// Which cached objects make up a request's answer from the cache.
	/// </summary>
	public class CacheSearchCriteria
	{
		public Type type;
		/// <summary>
		/// Whether a fresh answer is completed with the known objects of the type that it lacks.
		/// </summary>
		public bool includeInServerResponse;
	}
}
