/// <summary>
/// Named by aliases only (DEF, DEFS); nothing is read from it.
/// </summary>
public static class GameDefinitions
{
}
