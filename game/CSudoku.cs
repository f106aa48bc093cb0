using UnityEngine;

/// <summary>
/// Builds the board, fills it with a complete solution, then empties cells by difficulty.
/// </summary>
public class CSudoku : MonoBehaviour {

    // --- FIELDS --- //
    public GameObject cellPrefab;
    CCell[] cells;
    CRegion[] regions;
    private int size;
    GameObject _cellObj;
    CCell _cell;


    // --- PROPERTIES --- //
    public int Size
    {
        get { return size; }
    }

    public CCell[] Cells
    {
        get { return cells; }
    }

    // --- METHODS --- //
    #region --- CUSTOM METHODS ---
    /// <summary>
    /// Create the Sudoku Board in Scene with given gridsize.
    /// </summary>
    /// <param name="size">Determines gridsize (size) of sudoku board.</param>
    public void CreateSudoku(int size)
    {
        this.size = size;
        // cells is row-major: cellID = row * size + column.
        cells = new CCell[size * size];
        regions = new CRegion[size];

        for (int i = 0; i < size; i++)
            regions[i] = new CRegion(size);

        float boxDist = GameConfig.fBoxDist;

        // Cells sit one unit apart with an extra fBoxDist between boxes. With 0.2, columns land at
        // -4.2, -3.2, -2.2, -1, 0, 1, 2.2, 3.2, 4.2, which round to -4..4. Rule checks need those
        // rounded coordinates to stay distinct.
        float x = -4.0f - boxDist;
        float y = 4.0f + boxDist;

        int sqrtSize = GameConfig.iSqrtGridSize;
        int initRegion = 1;
        int ofRegion = 1;
        int cellID = 0;

        // Create 81 cells
        for (int cellRow = 0; cellRow < GameConfig.iGridSize; cellRow++)
        {
            // Box boundaries are tested only at sqrtSize and 2 * sqrtSize, so three boxes per side
            // are assumed. Regions are numbered 1..size by rows of boxes: row 3 starts at 4, row 6
            // at 7.
            if (cellRow == sqrtSize || cellRow == 2 * sqrtSize)
            {
                initRegion = cellRow + 1;
                y -= boxDist;
            }

            x = -4.0f - boxDist;
            ofRegion = initRegion;

            for (int cellColumn = 0; cellColumn < GameConfig.iGridSize; cellColumn++)
            {
                if (cellColumn == sqrtSize || cellColumn == 2 * sqrtSize)
                {
                    ofRegion++;
                    x += boxDist;
                }

                CreateCell(new Vector3(x, y, 0.0f), ofRegion, cellID);
                cellID++;
                x++;
            }

            y--;
        }
    }

    void CreateCell(Vector3 pos, int ofRegion, int cellID)
    {
        _cellObj = (GameObject)Instantiate(cellPrefab, pos, Quaternion.identity);
        _cellObj.transform.parent = this.transform;
        _cell = _cellObj.GetComponent<CCell>();

        _cell.boardCoord = Helpers.Coordinates.PosToBoardCoord(pos);    // Set board position
        _cell.elementOf = ofRegion;
        // regions is 0-based while elementOf is 1-based.
        regions[ofRegion - 1].AddCell(_cell);
        cells[cellID] = _cell;
    }

    /// <summary>
    /// Create and fill the Sudoku Board with 'pre-filled' values to be solved.
    /// </summary>
    public void CreateGivens()
    {
        int[] values = new int[GameConfig.iGridSize];
        for (int i = 0; i < GameConfig.iGridSize; i++)
        {
            values[i] = i + 1;
        }

        FillBoard(ref values, false);
        HideCells(GameConfig.iLvlofDf);
    }

    /// <summary>
    /// Fills the current board with a valid sudoku combination by random trial.
    /// </summary>
    /// <param name="values">Integer array of sudoku values.</param>
    /// <param name="cellFilled">Flag to check if the current cell has been filled.</param>
    void FillBoard(ref int[] values, bool cellFilled)
    {
        // Fills again until no cell is left 0. A loop, not recursion, as hundreds of attempts are common.
        bool anyZeros;
        do
        {
            // FOR every cell, brute for all combinations
            foreach (CCell cell in cells)
            {
                // Each cell takes the first shuffled value that fits, and cellFilled stops later
                // values from overwriting it. Empty cells hold 0, which never equals a candidate, so
                // they never block one.
                ShuffleArray(values);

                for (int i = 0; i < GameConfig.iGridSize; i++)
                {
                    if (!cellFilled && MatchRulesOfCell(values[i], cell))
                    {
                        cell.IntValue = values[i];
                        // Every filled cell starts as given. HideCells clears the flag on those it
                        // empties.
                        cell.isGiven = true;
                        cellFilled = true;
                    }
                }
                cellFilled = false;
            }

            // After All Cells are filled, check if Some cells are zero
            anyZeros = false;
            foreach (CCell cell in cells)
            {
                if (cell.IntValue == 0)
                {
                    anyZeros = true;
                    break;
                }
            }

            // If any Zero Exists, redo the fill.
            if (anyZeros)
            {
                // A cell with no fitting value keeps 0, so the whole board is zeroed and filled again.
                // The reset is needed because MatchRulesOfCell reads values left from the failed
                // attempt.
                foreach (CCell cell in cells) { cell.IntValue = 0; }    // Reinitialize all cells to zero.
            }
        } while (anyZeros);
    }

    /// <summary>
    /// Given until-now filled sudoku board, it will remove cell values randomly. This depicts the 'pre-filled'
    /// values to be solved.
    /// </summary>
    /// <param name="nCells">Number of cells to be emptied.</param>
    void HideCells(int nCells)
    {
        int ctN = 0;
        int removeN;
        int totalCells = GameConfig.iGridSize * GameConfig.iGridSize;

        // Draws until nCells distinct given cells are emptied, so nCells above the cell count
        // would never finish. The int Random.Range excludes its max, giving 0..totalCells - 1.
        while (ctN < nCells)
        {
            removeN = Random.Range(0, totalCells);
            if (cells[removeN].isGiven)
            {
                cells[removeN].IntValue = 0;
                cells[removeN].isGiven = false;
                ctN++;
            }
        }
    }
    
    /// <summary>
    /// Check if game has been completed.
    /// </summary>
    public bool GameCompleted()
    {
        foreach (CCell cell in cells)
        {
            if (cell.IntValue == 0)
                return false;
        }

        return true;
    }

    public void ShowHint(int hintValue)
    {
        foreach (CCell cell in cells)
        {
            // Dims filled cells holding another value and empty cells where hintValue cannot go.
            // Matching cells and possible places stay bright.
            if ((cell.IntValue != hintValue && cell.IntValue != 0)
                || (cell.IntValue == 0 && !MatchRulesOfCell(hintValue, cell)))
            {
                cell.ChangeColorLightness(GameConfig.hintLightness, GameConfig.hintTime);
            }
        }
    }

    /// <summary>
    /// Shuffles values in given array. This method helps with sudoku brute forcing
    /// method (FillBoard).
    /// </summary>
    /// <param name="array">Array to be shuffled.</param>
    void ShuffleArray(int[] array)
    {
        // Fisher-Yates shuffle. The int Random.Range excludes its upper bound, so slot i swaps
        // with one in i..Length - 1.
        for (int i = 0; i < array.Length; i++)
        {
            swap(array, i, Random.Range(i, array.Length));
        }
    }

    void swap(int[] arr, int id1, int id2)
    {
        int temp = arr[id1];
        arr[id1] = arr[id2];
        arr[id2] = temp;
    }

    /// <summary>
    /// Checks if given 'Cell' is valid with given integer value in the current board.
    /// </summary>
    /// <param name="integer">Value to be verified.</param>
    /// <param name="testCell">Cell whose value needs to be verified.</param>
    public bool MatchRulesOfCell(int integer, CCell testCell)
    {
        // --- FOR VERTICAL or HORIZONTAL REGION --- //
        foreach (CCell ofHandCell in cells)
        {
            // Check if in Vertical Region
            if ((testCell.boardCoord.y == ofHandCell.boardCoord.y)
                && (integer == ofHandCell.IntValue))
                return false;

            // Check if in Horizontal Region
            if ((testCell.boardCoord.x == ofHandCell.boardCoord.x)
                && (integer == ofHandCell.IntValue))
                return false;
        }

        // --- FOR SUB-REGION --- //
        // Check in which Region does the current cell belong
        int indexOfRegion = testCell.elementOf - 1;

        // Check if Region contains number
        if (regions[indexOfRegion].Contains(integer))
            return false;

        // Reached only when no cell sharing a rounded x, a rounded y or the box holds integer.
        // testCell itself is included, so a value the cell already holds is refused.
        return true;
    }
    #endregion
}
