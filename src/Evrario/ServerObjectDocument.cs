using System;

namespace Evrario
{
	/// <summary>
	/// A server object that stands on its own (a hit or a helper of a response), as opposed to one
	/// held inside another.
	/// </summary>
	[Serializable]
	public class ServerObjectDocument : ServerObjectBase
	{
	}
}
