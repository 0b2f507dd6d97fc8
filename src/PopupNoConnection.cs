using Core.Utils;

/// <summary>
/// Tells the player that the action needs an internet connection; its button closes it.
/// </summary>
public class PopupNoConnection : PopupBase
{
	public void OnOkPressed()
	{
		Close(0);
	}
}
