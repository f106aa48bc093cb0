/*
 * Drives one board square: it stores an integer value, shows the matching colour from
 * GameConfig.colors, and owns one child marker object per possible value. Start creates the
 * markers, places them in a grid or a ring according to markerDistributionPattern, then hides
 * them. Setting IntValue starts a gradual fade toward the new colour, which Update advances each
 * frame. ChangeColorLightness shows a darkened colour at once, and Update restores the target
 * colour when its timer runs out.
 */
using UnityEngine;

[System.Serializable]
public class CCell : MonoBehaviour
{
    // --- VARIABLES --- //    

    public enum Patterns { Box, Circle };
    /// <summary>
    /// Values outside 1 to iGridSize, such as 0 for an empty cell, leave the cell white.
    /// </summary>
    private int integer;
    public int elementOf;
    private bool bAnimateColor;
    private bool bAnimateLightness;
    public bool isGiven;
    private Color color = Color.white;
    private Color opaqueColor = Color.grey;
    /// <summary>
    /// Filled from the cell's rounded world position; CSudoku compares x and y against other cells
    /// to find the same column and row.
    /// </summary>
    public Vector2 boardCoord = Vector2.zero;
    public GameObject markerPrefab;
    GameObject[] markers;
    public Patterns markerDistributionPattern;

    // Animation Settings
    private float fKt = 10.0f;

    // Hints Settings
    private Ray _ray;
    private RaycastHit _hit;
    private float _time = 0.0f;


    // --- PROPERTIES --- //

    public int IntValue
    {
        set
        {
            Color tempColor = Color.white;
            integer = value;

            // IF Valid value, then GetColorOf( int )
            if (value > 0 && value <= GameConfig.iGridSize)
                tempColor = GameConfig.colors[value - 1];

            // Runs for every assignment, including 0, so any value change clears the notes unless
            // markersOnColoredCell is set.
            if (!GameConfig.markersOnColoredCell) HideMarkers(); // Hide Markers

            ChangeColor(tempColor); // Initiate Color Animation (Gradual)
        }
        get { return integer; }
    }

    public Color ColorValue 
    { 
        get { return color; } 
    }

    public GameObject[] Markers 
    { 
        get { return markers; } 
    }


    // --- METHODS --- //
    #region --- MONOBEHAVIOUR METHODS ---

    /// <summary>
    /// Called once when the Scene starts.
    /// </summary>
    void Start()
    {
        CreateMarkers();

        switch (markerDistributionPattern)
        {
            case Patterns.Box:
                DistributeMarkersOverBox(); break;

            case Patterns.Circle:
                DistributeMarkersOverCircle(); break;
        }

        HideMarkers();
    }

    void Update()
    {
        if (bAnimateColor)
        {
            renderer.material.color = Color.Lerp(renderer.material.color, color, Time.deltaTime * fKt);

            // If animation complete, terminate animation
            if (renderer.material.color == color)
                bAnimateColor = false;
        }

        // Hint Animation
        if (bAnimateLightness)
        {
            _time -= Time.deltaTime;

            if (_time <= 0.0f)
            {
                _time = 0.0f;
                renderer.material.color = color;
                bAnimateLightness = false;
            }
        }
    }
    #endregion

    #region --- CUSTOM METHODS ---

    void CreateMarkers()
    {
        int iMarkers = GameConfig.iGridSize;
        markers = new GameObject[iMarkers];

        // Markers keep the prefab's depth but start at the cell's centre in x and y; the circle
        // layout offsets from that point.
        float z = markerPrefab.transform.position.z;
        Vector3 position = new Vector3(this.transform.position.x, this.transform.position.y, z);

        for (int i = iMarkers - 1; i >= 0; i--)
        {
            GameObject tempMarker = (GameObject)Instantiate(markerPrefab, position, Quaternion.identity);
            // Marker i gets colors[i], so marker n-1 shows the colour of value n.
            tempMarker.renderer.material.color = GameConfig.colors[i];
            tempMarker.transform.parent = this.transform;
            markers[i] = tempMarker;
        }
    }

    void DistributeMarkersOverBox()
    {
        int sqrtMark = GameConfig.iSqrtGridSize;
        float boxLength = GameConfig.cellLength;
        float markDist = boxLength / sqrtMark;

        Vector3 pivotPos = transform.position;
        // Start at the top-left slot; with cellLength 1 and a 3 by 3 grid, columns fall at centre
        // x - 0.333, x and x + 0.333, and rows run top to bottom.
        float x = pivotPos.x - markDist;
        float y = pivotPos.y + markDist;
        float z = markerPrefab.transform.position.z;
        Vector3 vTemp = Vector3.zero;
        int ctMarkers = 0;

        for (int unit = 0; unit < sqrtMark; unit++)
        {
            for (int tempUnit = 0; tempUnit < sqrtMark; tempUnit++)
            {
                vTemp = new Vector3(x, y, z);
                markers[ctMarkers].transform.position = vTemp;
                x += markDist;
                ctMarkers++;
            }
            x = pivotPos.x - markDist;
            y = y - markDist;
        }
    }

    void DistributeMarkersOverCircle()
    {
        int iMarks = GameConfig.iGridSize; // Ex: 9 
        float r = GameConfig.markRadius;
        float theta = (2 * Mathf.PI) / iMarks;
        float halfTheta = theta / 2;
        // Start angle is 90 degrees minus half a step. With 9 markers the step is 40 degrees, so
        // marker 8 sits at 70 degrees and marker 0 at 110, with indices rising counter-clockwise
        // and markers 0 and 8 flanking the top.
        float calibration = -halfTheta + (Mathf.PI / 2);
        Vector3 posDelta;
        Vector3 posTemp;

        for (int i = iMarks - 1; i >= 0; i--)
        {
            posDelta = new Vector3(r * Mathf.Cos(calibration), r * Mathf.Sin(calibration), 0.0f);
            posTemp = markers[i].transform.position;
            markers[i].transform.position = posTemp + posDelta;
            calibration = calibration - theta;
        }
    }

    /// <summary>
    /// Hide Markers of a Cell.
    /// </summary>
    public void HideMarkers() 
    {
        // markers stays null until Start runs CreateMarkers, so a value set earlier skips hiding.
        if (markers != null)
            foreach (GameObject marker in markers)
                marker.renderer.enabled = false;
    }

    public void EnableMarkerOf(int index)
    {
        // Toggles rather than sets visibility; index is 1-based, so 0 would be out of range.
        markers[index-1].renderer.enabled = !markers[index - 1].renderer.enabled;
    }

    public void OnHover()
    {

    }
    
    /// <summary>
    /// Sets Current Cell Color to given color.
    /// </summary>
    /// <param name="color">A Color to which Current Cell should be changed.</param>
    public void ChangeColor(Color color)
    {
        this.color = color;
        bAnimateColor = true;
    }

    public void ChangeColorLightness(int divisor, float time)
    {
         // Divides each channel by divisor, which must not be zero. With 3, white becomes about 0.33
         // grey, and alpha is 1.
         this.opaqueColor = new Color(color.r/divisor, color.g/divisor, color.b/divisor);
         transform.renderer.material.color = opaqueColor;

         this._time = time;
         bAnimateLightness = true;
    }
    #endregion
}
