/*
 * Singleton with recording and show calls that do nothing, where StartRecording and StopRecording
 * always return false. Its two analytics methods pass fixed event names and parameter names to
 * Dispatcher.SendEvent.
 */
using Core.Debugging;
using Core.Utils;
using Core.Audio;
using Core.Analytics;

public class EveryplayManager : MonoSingleton<EveryplayManager>
{
	protected override void Init ()
	{
	}
	
	#region RECORDING
	public bool StartRecording()
	{
		return false;
	}

	public bool StopRecording()
	{
		return false;
	}
	#endregion
	
	#region SHOW
	public void ShowRecording()
	{
		
	}
	#endregion

	#region ANALYTICS
	public void SendReplayPressedAnalyticEvent(string method)
	{
		Dispatcher.SendEvent("replay_moment_clicked", "method", method);
	}

	public void SendUploadAnalyticEvent(string method, int videoID)
	{
		// The event carries two named parameters, with the video ID passed as an int.
		Dispatcher.SendEvent("replay_moment_shared", 	new Dispatcher.Param{name = "method", value = method}, 
														new Dispatcher.Param{name = "video_id", value = videoID});
	}
	#endregion
}
