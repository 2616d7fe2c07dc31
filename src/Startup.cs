using UnityEngine;

/// <summary>
/// The game's start. RestartGame starts the game again from its boot, as the managers' own restart
/// does, whether or not they became ready (Managers.RestartGame waits for ready).
/// </summary>
public static class Startup
{
    public static void RestartGame()
    {
        Object.FindObjectOfType<Managers>().SendMessage("Restart");
    }
}
