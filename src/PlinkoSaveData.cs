/*
 * Sets up the game's save buckets on top of the base manager's own and exposes the typed
 * singleton. Seven buckets are added, and only the ads bucket passes true.
 */
using UnityEngine;
using Evrario.Utils;
using Core.Utils;

public class PlinkoSaveData : EvrarioSaveDataManager
{
	public static PlinkoSaveData Instance { get { return GetTypedInstance<PlinkoSaveData>(); } }


	protected override void CreateBuckets()
	{
		base.CreateBuckets();
		AddBucket(new BucketFtue(), false);
		AddBucket(new BucketChallenge(), false);
		AddBucket(new BucketEndless(), false);
		AddBucket(new BucketFB(), false);
		AddBucket(new BucketAdsPlinko(), true);
		AddBucket(new BucketAudio(), false);
		AddBucket(new BucketBasket(), false);
	}

	protected override void OnApplicationPause(bool pause)
	{
		if(pause) 
		{
			// Runs before the base pause handling so the endless play duration is recorded first;
			// on resume nothing extra happens.
			GameManager.Instance.SaveEndlessPlayDurationIfRequired();
		}

		base.OnApplicationPause(pause);
	}

	protected override void OnApplicationQuit()
	{
		base.OnApplicationQuit();
	}
}
