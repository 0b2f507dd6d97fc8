using System;
using System.Collections;
using System.Collections.Generic;

namespace Evrario
{
	/// <summary>
	/// Builds server objects from decoded JSON: the "type" key of the data picks the class that was
	/// registered under it.
	/// </summary>
	public static class ServerObjectFactory
	{
		private static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

		public static void RegisterType<T>(string typeKey) where T : ServerObjectBase
		{
			s_types[typeKey] = typeof(T);
		}

		/// <summary>
		/// A ServerObjectDocument when the type key is missing or unknown.
		/// </summary>
		public static ServerObjectBase Create(Hashtable data)
		{
			Type type;
			string key = data["type"] as string;
			if (key == null || !s_types.TryGetValue(key, out type))
			{
				type = typeof(ServerObjectDocument);
			}

			ServerObjectBase obj = (ServerObjectBase)Activator.CreateInstance(type);
			obj.Fill(data);
			return obj;
		}
	}
}
