/// <summary>
/// Screens the game can show, numbered from 0 in declaration order, with None last.
/// </summary>
public enum TScreen
{
    Start,
    Home,
    Combat,
    DebugScreen,
    PerformanceTests,
    ResetScreen,
    LostConnection,
    Transition,
    Intro,
    SplashScreen,
    None
}
