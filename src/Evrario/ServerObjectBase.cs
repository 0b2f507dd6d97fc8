using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using Core.Debugging;
using Newtonsoft.Json.Linq;

namespace Evrario
{
	/// <summary>
	/// An object the server sends. Each class names, in AddMappings, the JSON key that fills each of
	/// its fields; Fill copies a decoded JSON table into those fields. Fields of a ServerObjectBase
	/// type (and arrays of them) are filled through their own mappings.
	/// </summary>
	[Serializable]
	public class ServerObjectBase
	{
		public string objectID;
		/// <summary>
		/// When the server last changed the object, in milliseconds since the epoch.
		/// </summary>
		public long updated;

		private Dictionary<string, FieldInfo> m_mappings;

		protected virtual void AddMappings()
		{
			AddMapping("objectID", () => objectID);
			AddMapping("updated", () => updated);
		}

		/// <summary>
		/// Maps a JSON key onto the field the expression names (for example () => score).
		/// </summary>
		protected void AddMapping<T>(string key, Expression<Func<T>> field)
		{
			m_mappings[key] = (FieldInfo)((MemberExpression)field.Body).Member;
		}

		/// <summary>
		/// True when this object should replace the given one, which may be null.
		/// </summary>
		public virtual bool IsNewer(ServerObjectBase serverObjectBase)
		{
			return serverObjectBase == null || updated >= serverObjectBase.updated;
		}

		public void Fill(Hashtable data)
		{
			if (m_mappings == null)
			{
				m_mappings = new Dictionary<string, FieldInfo>();
				AddMappings();
			}

			foreach (KeyValuePair<string, FieldInfo> mapping in m_mappings)
			{
				if (data.ContainsKey(mapping.Key))
				{
					FieldInfo field = mapping.Value;
					field.SetValue(this, Convert(data[mapping.Key], field.FieldType, field.GetValue(this)));
				}
			}
		}

		/// <summary>
		/// Takes every field of another object of the same class.
		/// </summary>
		internal void CopyFrom(ServerObjectBase other)
		{
			for (Type type = GetType(); type != typeof(object); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					field.SetValue(this, field.GetValue(other));
				}
			}
		}

		public void Print(string prefix, int channel)
		{
			Debugger.Log(prefix + " " + GetType().Name + " " + UnityEngine.JsonUtility.ToJson(this), channel);
		}

		private static object Convert(object value, Type type, object current)
		{
			if (value == null)
			{
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			}
			Hashtable table = value as Hashtable;
			if (typeof(ServerObjectBase).IsAssignableFrom(type) && table != null)
			{
				ServerObjectBase obj = current as ServerObjectBase ?? (ServerObjectBase)Activator.CreateInstance(type);
				obj.Fill(table);
				return obj;
			}
			ArrayList list = value as ArrayList;
			if (type.IsArray && list != null)
			{
				Array array = Array.CreateInstance(type.GetElementType(), list.Count);
				for (int i = 0; i < list.Count; i++)
				{
					array.SetValue(Convert(list[i], type.GetElementType(), null), i);
				}
				return array;
			}
			if (type.IsInstanceOfType(value))
			{
				return value;
			}
			return JToken.FromObject(value).ToObject(type);
		}
	}
}
