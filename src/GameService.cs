using UnityEngine;
using DorvaDex;
using DorvaDex.Data;

public delegate void Callback();
/// <summary>
/// API results are passed to the callback as an APIResponse.
/// </summary>
public delegate void APICallback( APIResponse response );

public interface IGameService
{
	void SetCredentials( string userID, string password );
}
