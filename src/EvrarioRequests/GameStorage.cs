using System;
using System.Collections;
using Evrario;

namespace EvrarioRequests
{
	/// <summary>
	/// The player's saved game on the server: one document per storage key (a save bucket), and the
	/// older single blob ("legacy") that the buckets replaced.
	/// </summary>
	public static class GameStorage
	{
		public class StorageLoadOptions : BaseOptions
		{
			private readonly string m_storageKey;

			public StorageLoadOptions(string storageKey)
			{
				m_storageKey = storageKey;
			}

			public override void UpdateArgs(Hashtable args)
			{
				args["storageKey"] = m_storageKey;
			}
		}

		public class StorageSaveOptions : BaseOptions
		{
			private readonly Hashtable m_data;
			private readonly string m_storageKey;

			public StorageSaveOptions(Hashtable data, string storageKey)
			{
				m_data = data;
				m_storageKey = storageKey;
			}

			public override void UpdateArgs(Hashtable args)
			{
				args["storageKey"] = m_storageKey;
				args["data"] = m_data;
			}
		}

		public static void LoadPlayerGameStorage(StorageLoadOptions options, Action<Hashtable> errorCallback, Action<ResponseObjectHandler> successCallback)
		{
			options.Queue("GET", "storage", errorCallback, successCallback);
		}

		public static void SavePlayerGameStorage(StorageSaveOptions options, Action<Hashtable> errorCallback, Action<ResponseObjectHandler> successCallback)
		{
			options.Queue("POST", "storage", errorCallback, successCallback);
		}

		public static void LoadLegacyPlayerGameStorage(BaseOptions options, Action<Hashtable> errorCallback, Action<ResponseObjectHandler> successCallback)
		{
			options.Queue("GET", "storage/legacy", errorCallback, successCallback);
		}

		/// <summary>
		/// Marks the legacy blob as cleared (its data then holds only LECACY_DATA_CLEARED).
		/// </summary>
		public static void ClearLegacyPlayerGameStorage(Action<Hashtable> errorCallback, Action<ResponseObjectHandler> successCallback)
		{
			new BaseOptions().Queue("POST", "storage/legacy/clear", errorCallback, successCallback);
		}
	}
}
