/// <summary>
/// Whether a sent message needs a listener; DONT_REQUIRE_LISTENER is 0, so it is the default value.
/// </summary>
public enum MessengerMode
{
    DONT_REQUIRE_LISTENER,
    REQUIRE_LISTENER
}
