using DorvaDex;
using DorvaDex.Data;

/// <summary>
/// Base of every API reply: the result fields that the server puts at the top of each reply.
/// "result" says whether the call succeeded, "result_message" is the text the game shows on a
/// refusal, and "version" is the server's API version (InitializationManager restarts the game when
/// it changes).
/// </summary>
public abstract class GameServiceResponse
{
	public class ResponseData
	{
		public bool Result;
		public string ResultMessage = string.Empty;
		public string Version = string.Empty;
	}

	public ResponseData Response { get; private set; }

	public GameServiceResponse()
	{
		Response = new ResponseData();
	}

	public GameServiceResponse(JSONObject json) : this()
	{
		Response.Result = json.ToJSONBool("result", false);
		// Read from the string only, so a missing or numeric field means no message.
		Response.ResultMessage = json.ToJSONStringFromStr("result_message", string.Empty);
		Response.Version = json.ToJSONString("version", string.Empty);
	}
}
