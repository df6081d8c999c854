/// <summary>
/// The four ways a game can end: time running out, death, finishing, quitting.
/// </summary>
public enum GameOverReason
{
    TimeIsUp,
    Death,
    Finished,
    Quit
}
