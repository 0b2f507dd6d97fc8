/*
 * Measures the frame rate once to classify the device as slow or normal, and caches the result in
 * PlayerPrefs. Callers check IsCheckNeeded, start the measurement with StartCheck on any
 * MonoBehaviour, and afterwards read IsSlowDevice; the status lives in a single static field. A
 * cached result is trusted only while it was measured against the current settings threshold.
 */
using UnityEngine;
using System.Collections;
using Evrario;
using EvrarioObjects;

namespace Core.Utils
{
  public class SlowDeviceCheck
  {
    #region Variables



    const int CALCULATING = -3;
    const int UNKNOW = -2;
    const int NOTCALCULATED = -1;
    const int SLOW = 0;
    const int NORMAL = 1;
    
    const string KEY_TYPE = "device_speed_check";
    const string KEY_THRESHOLD = "device_speed_framerate";
    
    const int THRESHOLD = 28;
    const int FRAME_TEST = 100;
    
    static int s_deviceType = UNKNOW;
    
    static float s_deltaTime = 0.0f;
    static float s_avgFPS = 0.0f;
    #endregion
    
    static void CheckDeviceType()
    {
      // PlayerPrefs is read only once per session. A saved result whose stored threshold differs
      // from the current settings threshold resets to NOTCALCULATED, which forces a new check; a
      // missing stored threshold counts as a match.
      if (s_deviceType == UNKNOW) {
        s_deviceType = PlayerPrefs.GetInt (KEY_TYPE, NOTCALCULATED);

        if (s_deviceType != NOTCALCULATED) {
          GameSettings settings = MonoSingleton<GameSettingsManager>.Instance.GetGameSettings ();
          int threshold = settings.slowDeviceCheckSettings.slowDeviceFrameThreshold;
          
          int savedThreshold = PlayerPrefs.GetInt (KEY_THRESHOLD, threshold);
          if (savedThreshold != threshold) {
            s_deviceType = NOTCALCULATED;
          }
        } 
      }
    }

    /// <summary>
    /// Determines whether this instance is slow device.
    /// </summary>
    /// <returns><c>true</c> if this instance is slow device; otherwise, <c>false</c>.</returns>
    public static bool IsSlowDevice()
    {
      CheckDeviceType ();
      // Any status other than NORMAL counts as slow, including a check that is still running or
      // has never run.
      return s_deviceType != NORMAL;
    }
    
    public static bool IsCheckNeeded()
    {
      CheckDeviceType ();
      // Returns false while CALCULATING, because StartCheck has already set that status.
      return s_deviceType == NOTCALCULATED;
    }
    
    public static void StartCheck(MonoBehaviour checkerObject)
    {
      s_deviceType = CALCULATING;
      checkerObject.StartCoroutine (Update ());
    }

    private static IEnumerator Update()
    {
      GameSettings settings = MonoSingleton<GameSettingsManager>.Instance.GetGameSettings ();
      int threshold = settings.slowDeviceCheckSettings.slowDeviceFrameThreshold;
      int frameCountTest = settings.slowDeviceCheckSettings.slowDeviceFrameCountTest;

      int counter = 0;
      // Unscaled, so a paused game (timeScale 0) still gives real frame times; the smoothing starts
      // from this frame's delta, not from zero or an earlier check's value.
      s_deltaTime = Time.unscaledDeltaTime;
      while(counter < frameCountTest) {
        counter++;
        // Smooths the frame time with factor 0.1; for example, a smoothed 0.020 s and a 0.040 s
        // frame give 0.022 s, about 45.5 fps. s_avgFPS keeps a running mean of those values, and
        // at counter 1 it becomes the current fps, which discards any earlier average.
        s_deltaTime += (Time.unscaledDeltaTime - s_deltaTime) * 0.1f;
        float fps = 1.0f / s_deltaTime;
        s_avgFPS = (s_avgFPS * (counter - 1) + fps) / counter;
        yield return null;
      }
      
      
      if (s_avgFPS < threshold) {
        s_deviceType = SLOW;
      } else {
        s_deviceType = NORMAL;
      }
      
      Debug.Log ("Check finished " + Time.frameCount);
      Debug.Log ("Device type " + s_deviceType);
      // Stores the threshold used, so CheckDeviceType can detect a later change in settings.
      PlayerPrefs.SetInt(KEY_TYPE, s_deviceType);
      PlayerPrefs.SetInt (KEY_THRESHOLD, threshold);
    }

  }
}
