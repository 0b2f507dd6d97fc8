/*
 * Defines the ads bucket, which is saved under its own bucket key, claims the three ad-related
 * parameter keys below, and opts out of cloud save.
 */
using UnityEngine;
using System.Collections.Generic;

public class BucketAds : BucketBase {
  private const string BUCKET_KEY = "BUCKET_ADS";
  public const string ADS_WATCHED = "ads_watched";
  public const string FREE_NO_ADS_TIME = "free_no_ads_time";
  public const string HAS_PURCHASED_NO_ADS = "has_purchased_no_ads";

  //OVERRIDES FROM BASE

  public override string GetBucketKey() 
  {
    return BUCKET_KEY;
  }

  public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict) 
  {
    base.AddKeys(keyBucketDict);

    // Dictionary.Add throws if another bucket already claimed one of these keys, so each parameter
    // key has exactly one owner.
    keyBucketDict.Add (ADS_WATCHED, this);
    keyBucketDict.Add (FREE_NO_ADS_TIME, this);
    keyBucketDict.Add (HAS_PURCHASED_NO_ADS, this);
  }

  public override bool GetAllowsCloudSave() 
  {
    return false;
  }
}
