/*
 * Runs one game session. Start fills the board through CSudoku, colours both CGUIWheel instances,
 * then either replays the saved state string or generates givens. Each frame, Update raycasts
 * under the mouse to find a cell. A left click on a given cell shows a hint, a left release on an
 * open cell opens the colour wheel, and a right release opens the marker wheel. When a wheel
 * registers a press, its choice is applied: -1 cancels, 0 clears, and other values set the cell or
 * toggle a marker. Both wheels then reset, and each applied change goes through NewEntry, which
 * saves the board and ends the game once no cell is empty.
 */
using System.Collections;
using Helpers;
using UnityEngine;


public class GameManager : MonoBehaviour
{
    // GUI Settings
    private bool endFlag;   // This is flag to alter over the GameEnd tasks to execute only once

    // --- FIELDS --- //
    public GameObject sudokuPrefab;
    CSudoku sudoku;

    public GameObject colorWheelPrefab;
    CGUIWheel colorWheel;

    public GameObject markerWheelPrefab;
    CGUIWheel markerWheel;

    bool isGameStarted;
    bool isGameEnded;

    Ray _ray;
    RaycastHit _hit;
    GameObject _cellObj;
    CCell _cell;
    /// <summary>
    /// Seconds shown by the timer and written to saves; startTime is a nonzero offset only when a
    /// game is loaded.
    /// </summary>
    private float timeTaken;
    private float startTime;

    // FX
    public AudioClip newGameClip;
    public AudioClip gameCompletedClip;
    public AudioClip cellSelectedClip;
    public AudioClip valueEnteredClip;
    public AudioClip valueDeniedClip;
    public AudioClip valueDeletedClip;

    // Display
    public GUIStyle sevenSeg;

    public GameObject gameOver;


    // --- METHODS --- //

    #region --- MONOBEHAVIOUR METHODS ---

    /// <summary>
    /// Called once when the scene starts.
    /// </summary>
    IEnumerator Start()
    {
        endFlag = false;

        sudoku = sudokuPrefab.GetComponent<CSudoku>();
        sudoku.CreateSudoku(GameConfig.iGridSize);

        // Waits one frame so the newly created cells have run Start and built their markers before
        // values are set or markers restored.
        yield return null;

        colorWheel = colorWheelPrefab.GetComponent<CGUIWheel>();
        // SetColors fills parts 1 onward; part 0 is the delete section, which is why a wheel
        // result of 0 means delete.
        colorWheel.SetColors(GameConfig.colors);

        markerWheel = markerWheelPrefab.GetComponent<CGUIWheel>();
        markerWheel.SetColors(GameConfig.colors);

        if (GameConfig.loadGame)
        {
            StartCoroutine(LoadGameState(GameConfig.CurrentGameState));
        }
        else
        {
            if (newGameClip)
                AudioSource.PlayClipAtPoint(newGameClip, Camera.main.transform.position, GameConfig.soundsVolume);

            startTime = 0.0f;
            timeTaken = 0.0f;
            sudoku.CreateGivens();
            // Saves the freshly generated board at once so a save exists before the first move.
            NewEntry();
        }


        isGameStarted = true;
    }


    /// <summary>
    /// Main game logic function.
    /// </summary>
    void Update()
    {
        if (isGameStarted)
        {
            // On load, startTime comes from GUISettings.savedTime, so the timer continues from
            // there.
            timeTaken = startTime + Time.timeSinceLevelLoad;
            GUISettings.savedTime = timeTaken;

            _ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            if (Physics.Raycast(_ray, out _hit, 10.0f))
            {
                _cellObj = _hit.collider.gameObject;
                _cell = _cellObj.GetComponent<CCell>();

                // GetComponent above returns null for other colliders; only instantiated cell
                // prefabs pass this name check, so _cell is used only here.
                if (_hit.transform.name == "Cell(Clone)")
                {
                    if (!_cell.isGiven && !colorWheel.isHovering)
                        _cell.OnHover();

                    // Hints come only from given, non-empty cells and only while neither wheel is
                    // open.
                    if (Input.GetMouseButtonDown(0)
                        && _cell.IntValue != 0
                        && _cell.isGiven
                        && GameConfig.showHint
                        && !colorWheel.isHovering
                        && !markerWheel.isHovering)
                        sudoku.ShowHint(_cell.IntValue);

                    // Wheels open on button release, while a choice is registered on a later
                    // button press inside the wheel. isSelectable stays false during the cooldown
                    // after RestartState, so the wheel cannot reopen at once.
                    if (Input.GetMouseButtonUp(0) && !_cell.isGiven && colorWheel.isSelectable)
                    {
                        if (cellSelectedClip)
                            AudioSource.PlayClipAtPoint(cellSelectedClip, Camera.main.transform.position, GameConfig.soundsVolume);

                        colorWheel.ActivateSelectionOf(_cellObj);
                    }

                    if (Input.GetMouseButtonUp(1) && !_cell.isGiven && markerWheel.isSelectable)
                    {
                        if (cellSelectedClip)
                            AudioSource.PlayClipAtPoint(cellSelectedClip, Camera.main.transform.position, GameConfig.soundsVolume);

                        markerWheel.ActivateSelectionOf(_cellObj);
                    }
                }
            }


            // isDown is true only in the frame the wheel saw a button press while hovering.
            if (colorWheel.isDown && colorWheel.CurrentCell != null)
            {
                int ofInteger = colorWheel.SelectedInteger;

                if (ofInteger == -1)
                {
                    // CANCEL, Do Nothing

                }
                else if (ofInteger == 0) // DELETE
                {
                    if (valueDeletedClip)
                        AudioSource.PlayClipAtPoint(valueDeletedClip, Camera.main.transform.position, GameConfig.soundsVolume);

                    colorWheel.CurrentCell.IntValue = ofInteger;

                    NewEntry();
                }
                else
                {
                    if (sudoku.MatchRulesOfCell(ofInteger, colorWheel.CurrentCell))
                    {
                        if (valueEnteredClip)
                            AudioSource.PlayClipAtPoint(valueEnteredClip, Camera.main.transform.position, GameConfig.soundsVolume);

                        colorWheel.CurrentCell.IntValue = ofInteger;    // Assign valid integer
                        NewEntry();
                    }
                    else
                    {
                        if (valueDeniedClip)
                            AudioSource.PlayClipAtPoint(valueDeniedClip, Camera.main.transform.position, GameConfig.soundsVolume);
                    }
                }
            }

            if (markerWheel.isDown && markerWheel.CurrentCell != null)
            {
                int ofInteger = markerWheel.SelectedInteger;

                if (ofInteger == -1)
                {
                    // CANCEL, Do Nothing

                }
                else if (ofInteger == 0) // DELETE
                {
                    markerWheel.CurrentCell.HideMarkers();
                    NewEntry();
                }
                else
                {
                    markerWheel.CurrentCell.EnableMarkerOf(ofInteger);
                    NewEntry();
                }
            }

            // Both wheels reset after any registered press, which also starts their cooldown.
            if (colorWheel.isDown || markerWheel.isDown)
            {
                colorWheel.RestartState();
                markerWheel.RestartState();
            }
        }
    }

    void OnGUI()
    {
        if (isGameStarted || isGameEnded)
        {
            if (GameConfig.showTimer)
            {
                GUI.Label(new Rect(Screen.width / 2 - 55, Screen.height - 40, 200, 40), Texts.FormatTime(timeTaken), sevenSeg);
            }
        }

        // endFlag keeps the end sequence to a single run, since OnGUI is called several times per
        // frame.
        if (isGameEnded && !endFlag)
        {
            endFlag = true;

            if (gameCompletedClip)
                AudioSource.PlayClipAtPoint(gameCompletedClip, Camera.main.transform.position, GameConfig.soundsVolume);

            Debug.Log("GAME COMPLETED");
            gameOver.active = true;

            GUISettings.startNewGame = true;
            GameConfig.loadGame = false;
            // A lone separator is what GameConfig.Start reads as no saved game, so the next scene
            // starts fresh.
            GameConfig.CurrentGameState = GameConfig.cSplit.ToString();
        }
    }
    #endregion

    #region --- CUSTOM METHODS ---

    /// <summary>
    /// Load the given game state from string.
    /// </summary>
    /// <param name="loadState">String state to load the game from.</param>
    IEnumerator LoadGameState(string loadState)
    {
        // Define Start Time
        this.startTime = GUISettings.savedTime;
        yield return null;

        // The string ends with a separator, so Split yields an empty last element that is never
        // read.
        string[] data = loadState.Split(GameConfig.cSplit);
        // Cursor into data; fields are read in SaveGameState order: time, cell count, then for
        // each cell its value, given flag and one flag per marker. A 9 by 9 board has 2 + 81 * 11
        // = 893 fields.
        int m_i = 0;

        // (1)  Elapsed time
        float elapsedTime = (float)System.Convert.ToDouble(data[m_i]);
        m_i++;

        // (2)  Total cell count
        int cellCount = System.Convert.ToInt16(data[m_i]);
        m_i++;

        int size = GameConfig.iGridSize;

        for (int i = 0; i < cellCount; i++)
        {
            // Value of Cell
            sudoku.Cells[i].IntValue = System.Convert.ToInt16(data[m_i]);
            m_i++;

            // Is Given
            bool cellIsGiven;
            if (System.Convert.ToInt16(data[m_i]) == 1)
                cellIsGiven = true;
            else
                cellIsGiven = false;

            sudoku.Cells[i].isGiven = cellIsGiven;
            m_i++;

            // All Markers for a given cell
            for (int j = 0; j < size; j++)
            {
                bool markEnabled;
                if (System.Convert.ToInt16(data[m_i]) == 1)
                    markEnabled = true;
                else
                    markEnabled = false;

                // Sets visibility directly rather than toggling, so the result does not depend on
                // the markers' current state.
                sudoku.Cells[i].Markers[j].transform.renderer.enabled = markEnabled;
                m_i++;
            }
        }
    }

    private void NewEntry()
    {
        // Save Current Game State
        GameConfig.SaveGameState(timeTaken, sudoku.Cells);

        // Completion only checks that no cell is 0; entries from the colour wheel were already
        // checked by MatchRulesOfCell.
        if (sudoku.GameCompleted())
        {
            isGameStarted = false;
            isGameEnded = true;
        }
    }
    #endregion
}
