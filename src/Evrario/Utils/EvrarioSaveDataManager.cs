/*
 * Save-data manager that adds a cross-promotion bucket and loads data from the server in two
 * phases. First it loads legacy storage, migrates it once and clears it. Then it loads each bucket
 * separately by its key. Each bucket's received flag is cleared before its request and set on
 * success or failure. After every response the flags are checked, and the stored finish callback
 * runs once when all are set. Saving sends, after the base save, each bucket that reports
 * ShouldSaveToCloud.
 */
using UnityEngine;
using System.Collections;
using EvrarioRequests;
using Core.Utils;
using Core.Debugging;

namespace Evrario.Utils
{
	public class EvrarioSaveDataManager : SaveDataManager
	{
		private const int DEBUG_CATEGORY = (int)SharedSystems.Systems.SAVE_DATA;

		private System.Action m_finishedLoadingDataCallback = null;
		
		//-------------------------------
		//BUCKET METHODS
		protected override void CreateBuckets()
		{
			// Registered before base.CreateBuckets runs.
			AddBucket(new BucketCrossPromotion(), false);
			
			base.CreateBuckets();
		} 
		
		public static EvrarioSaveDataManager Instance
		{
			get { return MonoSingleton<SaveDataManager>.GetTypedInstance<EvrarioSaveDataManager>(); }
		}
		//-------------------------------
		//LOADING FROM SERVER
		public override void LoadFromServer (System.Action finishLoadCallback = null)
		{
			Debugger.Log("Load from server", DEBUG_CATEGORY);
			
			base.LoadFromServer(finishLoadCallback);
			
			// A null argument keeps any callback already waiting from an earlier call.
			if (finishLoadCallback != null)
			{
				m_finishedLoadingDataCallback = finishLoadCallback;
			}
			
			BaseOptions options = new BaseOptions();
			// Bucket loading follows either legacy outcome, so a failed legacy load never blocks
			// it.
			GameStorage.LoadLegacyPlayerGameStorage(options, error => {FailLegacyCallback(error);}, response => {SuccessLegacyCallback(response);});
		}
		
		//-------------------------------
		//LEGACY CALLBACKS
		private void SuccessLegacyCallback(ResponseObjectHandler objHandler)
		{
			Debugger.Log("SuccessLegacyCallback", DEBUG_CATEGORY);
			EvrarioObjects.GameStorage legacyData = objHandler.GetHitFromIndex<EvrarioObjects.GameStorage>(0);
			if(legacyData != null)
			{
				Hashtable data = legacyData.data;
				
				if(data != null)
				{
					//Check if our data has already been cleared... just in case, so we dont have a crash if save data has overwritten our key
					if(!data.ContainsKey("LECACY_DATA_CLEARED"))
					{
						HandleLegacyServerData(data);

						// Clearing runs only after the legacy data has been handled.
						ClearLegacyServerData();
					}
				}
			}
			
			LoadBucketsFromServer();
		}
		
		private void FailLegacyCallback(Hashtable error)
		{
			Debugger.Log("FailLegacyCallback", DEBUG_CATEGORY);
			LoadBucketsFromServer();
		}
		
		//-------------------------------
		//BUCKET CALLBACKS
		private void LoadBucketsFromServer()
		{
			Debugger.Log("LoadBucketsFromServer", DEBUG_CATEGORY);
			
			// Loop through save buckets and load them from server
			foreach(BucketBase bucket in m_buckets)
			{
				LoadBucket(bucket);
			}
		}
		
		private void LoadBucket(BucketBase bucket)
		{
			// Do this so we know when all data is loaded
			bucket.SetRecievedServerDataFlag(false);
			
			GameStorage.StorageLoadOptions options = new GameStorage.StorageLoadOptions(bucket.GetBucketKey());
			// Both outcomes set the bucket's flag first and then check all buckets, so a failed
			// bucket still counts as received.
			GameStorage.LoadPlayerGameStorage(options, error => {FailBucketCallback(error, bucket); CheckForAllBucketsRecieved();}, response => {SuccessBucketCallback(response, bucket); CheckForAllBucketsRecieved();});
		}
		
		private void SuccessBucketCallback(ResponseObjectHandler objHandler, BucketBase bucket)
		{
			Debugger.Log("SuccessBucketCallback", DEBUG_CATEGORY);
			
			bucket.SetRecievedServerDataFlag(true);
			EvrarioObjects.GameStorage serverData = objHandler.GetHitFromIndex<EvrarioObjects.GameStorage>(0);
			if(serverData != null)
			{
				Hashtable data = serverData.data;
				
				if(data != null)
				{
					HandleBucketServerData(data, serverData.storageKey);
				}
			}
		}
		
		private void FailBucketCallback(Hashtable error, BucketBase bucket)
		{
			bucket.SetRecievedServerDataFlag(true);
			
			Debugger.Log("FailBucketCallback", DEBUG_CATEGORY);

		}
		
		private void CheckForAllBucketsRecieved()
		{
			Debugger.Log("CheckForAllBucketsRecieved", DEBUG_CATEGORY);
			// With no callback stored there is nothing to signal, and the flags are not read.
			if (m_finishedLoadingDataCallback != null)
			{
				Debugger.Log("CheckForAllBucketsRecieved has callback", DEBUG_CATEGORY);
				//Check that we have recieved server data for all buckets
				bool hasRecievedEverything = true;
				
				foreach(BucketBase bucket in m_buckets)
				{
					if(!bucket.GetRecievedServerDataFlag())
					{
						hasRecievedEverything = false;
						break;
					}
				}
				
				// If we have recieved data from every bucket, lets signal that we're all finished
				if(hasRecievedEverything)
				{
					Debugger.Log("CheckForAllBucketsRecieved finished", DEBUG_CATEGORY);
					m_finishedLoadingDataCallback();
					// Cleared after running so it fires once per load.
					m_finishedLoadingDataCallback = null;
				}
			}
		}
		//-------------------------------
		//METHODS
		private void ClearLegacyServerData()
		{
			// Runs with no callbacks, so its result is ignored.
			GameStorage.ClearLegacyPlayerGameStorage(null, null);
		}

		protected override void SaveToServer()
		{
			base.SaveToServer();
			
			foreach(BucketBase bucket in m_buckets)
			{
				// Only buckets that opt in are sent, each under its own key.
				if(bucket.ShouldSaveToCloud())
				{
					Debugger.Log("Save to server: " + bucket.GetBucketKey(), DEBUG_CATEGORY);
			
					GameStorage.StorageSaveOptions options = new GameStorage.StorageSaveOptions(bucket.GetData(), bucket.GetBucketKey());
					GameStorage.SavePlayerGameStorage(options, null, null);
				}
			}
		}
	}
}
