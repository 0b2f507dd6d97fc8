using System.Collections;
using System.Collections.Generic;

namespace Evrario
{
	/// <summary>
	/// A server answer: its hits (the objects asked for, in the server's order) and its helpers
	/// (objects that come with them), already built through ServerObjectFactory.
	/// </summary>
	public class ResponseObjectHandler
	{
		private readonly List<ServerObjectBase> m_hits;
		private readonly List<ServerObjectBase> m_helpers;

		/// <summary>
		/// The decoded answer, for the parts that are not objects (the auth of a new player).
		/// </summary>
		internal Hashtable Data { get; }

		internal ResponseObjectHandler(Hashtable data, List<ServerObjectBase> hits, List<ServerObjectBase> helpers)
		{
			Data = data;
			m_hits = hits;
			m_helpers = helpers;
		}

		public int GetNumHits()
		{
			return m_hits.Count;
		}

		/// <summary>
		/// The object ids of the hits, in the server's order.
		/// </summary>
		public string[] GetOrder()
		{
			return m_hits.ConvertAll(hit => hit.objectID).ToArray();
		}

		public T GetHit<T>(string key) where T : ServerObjectBase
		{
			return Find<T>(m_hits, key);
		}

		/// <summary>
		/// Null when there is no hit at the index or it is not a T.
		/// </summary>
		public T GetHitFromIndex<T>(int index) where T : ServerObjectBase
		{
			return index >= 0 && index < m_hits.Count ? m_hits[index] as T : null;
		}

		public T GetHelperObject<T>() where T : ServerObjectBase
		{
			return Find<T>(m_helpers, null);
		}

		public T GetHelperObject<T>(string key) where T : ServerObjectBase
		{
			return Find<T>(m_helpers, key);
		}

		public List<T> GetHelperObjects<T>() where T : ServerObjectBase
		{
			List<T> found = new List<T>();
			foreach (ServerObjectBase helper in m_helpers)
			{
				T typed = helper as T;
				if (typed != null)
				{
					found.Add(typed);
				}
			}
			return found;
		}

		/// <summary>
		/// The first T, with the given object id unless the key is null.
		/// </summary>
		private static T Find<T>(List<ServerObjectBase> objects, string key) where T : ServerObjectBase
		{
			foreach (ServerObjectBase obj in objects)
			{
				T typed = obj as T;
				if (typed != null && (key == null || obj.objectID == key))
				{
					return typed;
				}
			}
			return null;
		}
	}
}
