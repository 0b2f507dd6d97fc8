/*
 * Requests level data through the level request, with a cache timeout of 5000, and hands each
 * outcome to the delegate given at construction. Results from the cache and from the server both
 * go to GetLevelsSuccess.
 */
using System.Collections;
using Core.Debugging;
using Core.Utils;
using EvrarioRequests;
using Evrario;

public class LevelServer : BaseServer
{
	private IDelegate m_delegate;

	/// <summary>
	/// The base receives the same object cast to RequestBaseBehaviour; if it isn't one, the base
	/// gets null while m_delegate still holds it.
	/// </summary>
	public LevelServer( IDelegate myDelegate ) : base( myDelegate as RequestBaseBehaviour )
	{
		m_delegate = myDelegate;
	}

	public void GetLevels()
	{
		Debugger.Log( "GetLevels()");
		
		BaseOptions options = new BaseOptions();
		options.cacheTimeOut = 5000;
		// Puts the request in the group supplied by the base class.
		options.requestGroupId = GetRequestGroup();
		
		CacheSearchCriteria cacheCriteria = new CacheSearchCriteria();
		cacheCriteria.type = typeof(PlinkoServerObject.Level);
		cacheCriteria.includeInServerResponse = false;
		
		PlinkoRequests.LevelRequest.GetLevels(
			options,
			cacheCriteria,
			GetLevelsFailedCallback, 
			GetLevelsSuccessCallback,
			CacheCallBack);
	}
	

	public void GetLevelsSuccessCallback(ResponseObjectHandler objHandler)
	{
		Debugger.Log("GetLevelsSuccessCallback()");
		m_delegate.GetLevelsSuccess(objHandler);
	}
	
	public void GetLevelsFailedCallback( Hashtable error )
	{
		Debugger.Log("GetLevelsFailedCallback()");
		m_delegate.GetLevelsFail(error);
	}


	public void CacheCallBack(ResponseObjectHandler objHandler)
	{
		Debugger.Log("GetLevelsSuccessCallback()");
		// Cached results reach the same delegate method as server results, so the delegate cannot
		// tell them apart.
		m_delegate.GetLevelsSuccess(objHandler);
	}
	
	public interface IDelegate
	{
		void GetLevelsSuccess(ResponseObjectHandler objHandler);
		void GetLevelsFail(Hashtable error);
	}
}
