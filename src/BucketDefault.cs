/*
 * A catch-all bucket with its own storage key; it claims no parameter keys.
 */
using UnityEngine;

public class BucketDefault : BucketBase {
  private const string BUCKET_KEY = "BUCKET_DEFAULT";
  
  //OVERRIDES FROM BASE
  
  public override string GetBucketKey() 
  {
    return BUCKET_KEY;
  }
  
}
