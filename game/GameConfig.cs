using UnityEngine;

// String Data Format
// [elapsed_time]|[cell_count]|[cell_1_value]|[cell_1_isGiven]|[cell_1_mark_1]| ... |[cell_1_mark_size]|[cell_2_value]|[cell_2_isGiven]|...  

[System.Serializable]
[ExecuteInEditMode]
public class GameConfig : MonoBehaviour
{
    public Color[] colorList;
    public static Color[] colors;

    // For TestBench
    public bool manageSettings;

    // --- FIELDS (Settings) --- //    
    public RegionSizes regionSize;
    public Difficulties levelOfDifficulty;

    // Options for the End-User
    public bool relaxMode;
    public bool leaveMarkersOnColoredCell;
    public bool enableShowHint = true;

    public int hintLightnessController = 2;
    public float hintTimeController = 0.5f;

    // For Consistency, number of cells in a subregion = number of cells in whole region.
    public enum RegionSizes { Three, Two, Four }
    public enum Difficulties { Beginner, Easy, Normal, Hard, Extreme };

    // --- PROPERTIES --- //

    /// <summary>
    /// Number of cells in single row (or column). Also the number of Unique Integers received from each row (or column).
    /// </summary>
    public static int iGridSize = 9;

    /// <summary>
    /// Square Root of gridsize = Number if cells in single row (or column) of a subregion.
    /// </summary>
    public static int iSqrtGridSize = 3;    // The cells in Region

    /// <summary>
    /// Distance of separation between subregions.
    /// </summary>
    public static float fBoxDist = 0.2f;

    /// <summary>
    /// Length of single cell box to mark.
    /// </summary>
    public static float cellLength = 1.0f;

    /// <summary>
    /// Number of cells to empty.
    /// </summary>
    public static int iLvlofDf = 30;  // Number of cells to empty

    public static char cSplit = '|';

    /// <summary>
    /// A lone separator means no saved game, and Start compares against it to set loadGame. Being
    /// static, it lasts only while the process runs.
    /// </summary>
    public static string CurrentGameState = cSplit.ToString();

    public static bool loadGame = false;

    // Hint settings
    public static bool showHint = false;
    public static bool showTimer = true;
    public static int hintLightness = 3;    // Divisible Constant (eg: 2X 3X 4X 5X)
    public static float hintTime = 0.5f;    // Time that the hint should last

    /// <summary>
    /// Radius of circle of markers encircling the middle of a cell.
    /// </summary>
    public static float markRadius = 0.3f;

    /// <summary>
    /// Keeps the markers visible when a cell gets a colour.
    /// </summary>
    public static bool markersOnColoredCell = false;

    // AUDIO FX
    public static float soundsVolume = 1.0f;


    /// <summary>
    /// Called once when the scene starts.
    /// </summary>
    void Start()
    {
        // Must be set before any cell's Start reads colors. Index v - 1 holds the colour for value
        // v, so colorList needs at least iGridSize entries.
        colors = colorList;

        // Truncates: 9 gives 3, and a non-square size would be floored.
        iSqrtGridSize = (int)System.Math.Sqrt(iGridSize);

        if (manageSettings)
        {
            // Enable LoadGame if state was saved
            if (CurrentGameState != cSplit.ToString())
            {
                loadGame = true;
            }
            else
            {
                loadGame = false;
            }

            // The int Random.Range excludes its max, so these empty 10-18, 20-28, 30-38, 40-48 or
            // 50-58 cells.
            if (levelOfDifficulty == Difficulties.Beginner)
            {
                iLvlofDf = Random.Range(10, 19);
            }
            if (levelOfDifficulty == Difficulties.Easy)
            {
                iLvlofDf = Random.Range(20, 29);
            }
            if (levelOfDifficulty == Difficulties.Normal)
            {
                iLvlofDf = Random.Range(30, 39);
            }
            if (levelOfDifficulty == Difficulties.Hard)
            {
                iLvlofDf = Random.Range(40, 49);
            }
            if (levelOfDifficulty == Difficulties.Extreme)
            {
                iLvlofDf = Random.Range(50, 59);
            }

            // For Normal User
            showTimer = !relaxMode;
            showHint = enableShowHint;
            markersOnColoredCell = leaveMarkersOnColoredCell;
        }
        else
        {
            loadGame = !GUISettings.startNewGame;

            // Same ranges, picked by menu level 0 to 4.
            if (GUISettings.selectionLevel == 0)
            {
                iLvlofDf = Random.Range(10, 19);
            }
            if (GUISettings.selectionLevel == 1)
            {
                iLvlofDf = Random.Range(20, 29);
            }
            if (GUISettings.selectionLevel == 2)
            {
                iLvlofDf = Random.Range(30, 39);
            }
            if (GUISettings.selectionLevel == 3)
            {
                iLvlofDf = Random.Range(40, 49);
            }
            if (GUISettings.selectionLevel == 4)
            {
                iLvlofDf = Random.Range(50, 59);
            }

            // From the GUI Menu
            showHint = GUISettings.showHint;
            showTimer = !GUISettings.relaxMode;
            soundsVolume = GUISettings.volumeFX;

            // Cleared so a later scene load resumes, until the game end sets it again.
            GUISettings.startNewGame = false;
        }
    }

    /// <summary>
    /// With ExecuteInEditMode this also runs in the editor. The clamp keeps hintLightness at 3 or
    /// more, so the divisor in ChangeColorLightness is never zero, and the default of 2 becomes 3
    /// on the first frame.
    /// </summary>
    void Update()
    {
        // Hint Settings
        hintLightnessController = Mathf.Clamp(hintLightnessController, 3, 10);
        hintLightness = hintLightnessController;

        hintTimeController = Mathf.Clamp(hintTimeController, 0.5f, 3.0f);
        hintTime = hintTimeController;
    }

    /// <summary>
    /// Saves the current game state to memory.
    /// </summary>
    /// <param name="time">Elapsed Time.</param>
    /// <param name="cells">All the Cell information.</param>
    public static void SaveGameState(float time, CCell[] cells)
    {
        string outString = "";
        outString += Helpers.Texts.ToSaveFormat(time);

        // Field order here must match LoadGameState. Example for 9x9: 2 + 81 x (2 + 9) = 893
        // fields, each followed by a separator.
        int totalCells = iGridSize * iGridSize;
        outString += Helpers.Texts.ToSaveFormat(totalCells);

        foreach (CCell cell in cells)
        {
            outString += Helpers.Texts.ToSaveFormat(cell.IntValue);
            outString += Helpers.Texts.ToSaveFormat(cell.isGiven);

            // One 1 or 0 per marker, in marker index order.
            foreach (GameObject marker in cell.Markers)
                outString += Helpers.Texts.ToSaveFormat(marker.renderer.enabled);
        }

        CurrentGameState = outString;
    }
}
