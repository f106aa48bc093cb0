/// <summary>
/// Starts other programs for the game.
/// </summary>
public class Shell
{
    public static void shell(string command, string arguments)
    {
        System.Diagnostics.Process.Start(command, arguments);
    }
}
