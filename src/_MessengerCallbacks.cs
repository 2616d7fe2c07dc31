/// <summary>
/// The listener signatures of the Messenger variants with one, two and three arguments.
/// </summary>
public static class _MessengerCallbacks
{
	public delegate void Callback<T>(T arg1);
	public delegate void Callback<T, U>(T arg1, U arg2);
	public delegate void Callback<T, U, V>(T arg1, U arg2, V arg3);
}
