using UnityEngine;
using System.Collections;

/// <summary>
/// One box of the board. Membership is fixed at creation, and lookups read the cells' current
/// values.
/// </summary>
public class CRegion
{
    // --- FIELDS --- //
    private Hashtable cells;
    private int size;


    // --- PROPERTIES --- //
    public int Size
    {
        get { return size; }
    }
    public Hashtable Cells
    {
        get { return cells; }
    }


    // --- METHODS --- //
    #region --- CONSTRUCTORS & RESTRUCTORS ---

    /// <summary>
    /// Initializes new instance of CRegion class with given gridsize.
    /// </summary>
    /// <param name="size">Determines gridsize (size) of the region.</param>
    public CRegion(int size)
    {
        this.size = size;
        cells = new Hashtable(size);
    }
    #endregion

    #region --- CUSTOM METHODS ---

    /// <summary>
    /// Checks if region contains a cell whose integer value is 'valueOfCell'.
    /// </summary>
    /// <param name="valueOfCell">The integer value to look for.</param>
    /// <returns>True if value is found. False otherwise.</returns>
    public bool Contains(int valueOfCell)
    {
        // Reads each cell's live IntValue, not the value stored beside the key. Contains(0) is
        // true while any cell in the box is empty.
        foreach (CCell cellKey in cells.Keys)
        {
            if (cellKey.IntValue == valueOfCell)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Adds new cell to current region.
    /// </summary>
    /// <param name="cell">Instance of CCell to be added to Current Region.</param>
    public void AddCell(CCell cell)
    {
        // Adding the same cell twice keeps a single entry.
        if (!cells.Contains(cell))
            cells.Add(cell, cell.IntValue);
    }
    #endregion
}
