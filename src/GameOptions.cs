/// <summary>
/// Static flags shared by the whole app; changes last until it restarts.
/// </summary>
public class GameOptions
{
    public static bool INVINCIBLE;
    
    public static bool PAUSE_ENABLED = true;

    public static bool UNLIMITED_CONTINUES = true;

    // >0 for level to auto start on new game
    public static int DEBUG_AUTO_LEVEL = -1;

    public static bool TUTORIAL_MODE;
}
