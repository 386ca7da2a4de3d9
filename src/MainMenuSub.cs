/// <summary>
/// Menu values shared by the save code. The difficulty numbers are the ones PermanentInfo keeps:
/// 0 normal, 1 hard, 2 insane, 3 the hardest mode, each with its own save files.
/// </summary>
public class MainMenuSub
{
    public enum Difficulty
    {
        Normal,
        Hard,
        Insane,
        Sandbox
    }
}
