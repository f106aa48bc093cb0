/// <summary>
/// The menu settings that the intro reads from the saved preferences and the Game scene uses.
/// </summary>
[System.Serializable]
public class GUISettings : UnityEngine.MonoBehaviour
{
    [System.NonSerialized]
    public static float volumeFX = 1;
    [System.NonSerialized]
    public static float volumeBG = 0.5f;
    [System.NonSerialized]
    public static int selectionLevel = 2;
    [System.NonSerialized]
    public static bool showHint;
    [System.NonSerialized]
    public static bool relaxMode;
    // The width the GUI is designed for; the intro scales its GUI by the screen width over it.
    [System.NonSerialized]
    public static int widthLimit = 1024;
    // The elapsed game time, kept while the program runs so a resumed game goes on from it.
    [System.NonSerialized]
    public static float savedTime;
    // True until a Game scene has started: GameConfig clears it, and the game's end sets it again.
    [System.NonSerialized]
    public static bool startNewGame = true;
}
