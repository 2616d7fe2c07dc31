/// <summary>
/// Named by the Logger alias only; nothing is read from it.
/// </summary>
public class SynergyLogger
{
}
