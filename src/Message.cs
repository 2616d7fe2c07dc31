/// <summary>
/// Named by the kMessage aliases only; nothing is read from it.
/// </summary>
public class Message
{
}
