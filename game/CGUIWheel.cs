using UnityEngine;

/// <summary>
/// Radial picker shown over a cell. isDown and the chosen segment stay set until RestartState, and
/// GameManager reads them in the meantime.
/// </summary>
public class CGUIWheel : MonoBehaviour
{
    #region --- VARIABLES ---

    /// <summary>
    /// Min. Distance of any mouse relative to Wheel center to enable a selection.
    /// </summary>
    private static float INNER_RADIUS;

    /// <summary>
    /// Max. Distance of any mouse relative to Wheel center to enable a selection.
    /// </summary>
    private static float OUTER_RADIUS;
    /// <summary>
    /// Static, so every wheel shares it, and each Awake overwrites it with its own y.
    /// </summary>
    private static float OFFSET_Y;
    /// <summary>
    /// Seconds after RestartState during which the wheel cannot be reopened, so the release after a
    /// choice does not reopen it on the cell beneath.
    /// </summary>
    public float coolDownTime = 0.25f;

    /// <summary>
    /// parts[0] denotes the DELETE BUTTON, and other parts starts from 1 to (size)
    /// </summary>
    public GameObject[] parts;

    /// <summary>
    /// Points to the final selection.
    /// </summary>
    public GameObject carret;

    public Camera cShapeGUIcamera;
    private int selInteger;
    public bool isHovering;
    public bool isDown;
    public bool isSelectable;
    public GameObject cntCellObj;
    private Ray _ray;
    private RaycastHit _hit;
    private float _time = 0.0f;
    private bool bCoolDown;
    #endregion

    #region --- PROPERTIES ---

    public int SelectedInteger
    {
        get { return selInteger; }
    }

    public CCell CurrentCell
    {
        get 
        {
            if (cntCellObj != null)
                return cntCellObj.GetComponent<CCell>();
            
            return null;
        }
    }
    #endregion

    #region --- METHODS ---

    // Use this for initialization
    void Awake()
    {
        OUTER_RADIUS = 1.0f;
        INNER_RADIUS = 0.4f;
        OFFSET_Y = transform.position.y;
        selInteger = 0;
        isHovering = false;
        isDown = false;
        isSelectable = true;
        cntCellObj = null;
        Enabled(false);
    }

    // Update is called once per frame
    void Update()
    {
        // Check if Ray to Wheel Collider is being hit
        if (isHovering)
        {
            _ray = cShapeGUIcamera.ScreenPointToRay(Input.mousePosition);

            // Tests only this wheel's collider, within 10 units. Moving off it closes the wheel
            // and starts the cool-down.
            if (collider.Raycast(_ray, out _hit, 10.0f))
            {
                // Check if hit object is equal to the wheel's collider
                if (_hit.transform.collider == transform.collider)
                {
                    isHovering = true;

                    // A press inside the wheel records the choice, and GameManager acts on isDown
                    // afterwards.
                    if (Input.GetMouseButtonDown(0))
                    {
                        isDown = true;       
                        SelectSection();
                    }
                    else
                    {
                        isDown = false;
                    }
                }
            }
            else
            {
                RestartState();
            }

            Enabled(isHovering);
        }

        // CoolDown Period before GUI is Selectable again
        if (bCoolDown)
        {
            _time += Time.deltaTime;

            if (_time >= coolDownTime)
            {
                _time = 0.0f;
                isSelectable = true;
                bCoolDown = false;
            }
        }
    }

    /// <summary>
    /// Enable/Disable the rendering of GUI.
    /// </summary>
    /// <param name="flag">True to show the GUI, false to hide it.</param>
    public void Enabled(bool flag)
    {
        foreach (GameObject part in parts)
        {
            part.renderer.enabled = flag;
        }

        carret.renderer.enabled = flag;
    }

    /// <summary>
    /// Enables the GUI showing at the position of selected cell.
    /// </summary>
    /// <param name="cellObj">The selected cell object.</param>
    public void ActivateSelectionOf(GameObject cellObj)
    {
        cntCellObj = cellObj;
        Vector3 pos = new Vector3(cntCellObj.transform.position.x, 
                                    cntCellObj.transform.position.y + OFFSET_Y,
                                    transform.position.z);
        // The wheel sits OFFSET_Y above the cell but keeps its own z.
        transform.position = pos;
        isHovering = true;
    }

    /// <summary>
    /// Set the current state of GUI to sane state.
    /// </summary>
    public void RestartState()
    {
        selInteger = 0;
        cntCellObj = null;
        isDown = false;
        isHovering = false;
        isSelectable = false;
        // Starts the cool-down. isSelectable stays false until it ends.
        bCoolDown = true;
        Enabled(false);
        _time = 0.0f;
    }

    /// <summary>
    /// Set Colour of buttons.
    /// </summary>
    public void SetColors(Color[] colors)
    {
        // colors[i] paints parts[i + 1] because parts[0] is delete, so colors may hold at most
        // parts.Length - 1 entries.
        for (int i = 0; i < colors.Length; i++)
        {
            parts[i + 1].renderer.material.color = colors[i];
        }
    }

    /// <summary>
    /// Selects the button that the mouse point is in.
    /// </summary>
    void SelectSection()
    {
        //Get the screen position of the object being rotated    
        Vector3 posScreen = Camera.main.WorldToScreenPoint(transform.position);

        //Get the Screen position of the mouse   
        Vector3 mouseScreen = new Vector3(Input.mousePosition.x, Input.mousePosition.y, posScreen.z);

        //Convert it into World co-ordinates      
        Vector3 mouseWorld = Camera.main.ScreenToWorldPoint(mouseScreen);

        // Distance is measured from the cell centre, not from the wheel, so the active ring lies
        // 0.4 to 1.0 units around the cell.
        Vector2 v2Object = new Vector2(cntCellObj.transform.position.x, cntCellObj.transform.position.y);
        Vector2 v2Mouse = new Vector2(mouseWorld.x, mouseWorld.y);

        // Calculate distance in world space units
        v2Mouse -= v2Object;

        // Outside that ring the result is -1, which GameManager treats as cancel.
        if (v2Mouse.magnitude >= INNER_RADIUS &&
            v2Mouse.magnitude <= OUTER_RADIUS)
        {
            // Calculate angle in Counter-Clockwise order
            float theta = Mathf.Atan2(v2Mouse.y, v2Mouse.x); // Returns in Radians
            selInteger = GetIntegerOfAngle(theta);
        }
        else
        {
            selInteger = -1;    // CANCEL SELECTION
        }

        isHovering = false;
        isSelectable = false;
    }

    /// <summary>
    /// Returns the integer value associated with the given Radian Angle.
    /// </summary>
    /// <param name="theta">Angle in Counter-Clockwise as Radian.</param>
    int GetIntegerOfAngle(float theta)
    {
        // Example with 10 parts: div is 5, each segment spans 36 degrees, and angles shift back by
        // 72. So 90 degrees becomes 18 and returns 0 (delete), while 110 becomes 38 and returns 1.
        int div = parts.Length / 2;
        int i = 0;
        float OFFSET = 2 * (Mathf.PI / div);
        float Rad = theta - OFFSET;

        // Atan2 gives -pi..pi, so after the shift one wrap of 2 pi brings Rad into 0..2 pi.
        if (Rad < 0)
            Rad = 2 * Mathf.PI + theta - OFFSET;

        for (float radIndex = 0; radIndex < (2 * Mathf.PI); i++, radIndex += Mathf.PI / div)
        {
            if (Rad >= radIndex && Rad < radIndex + Mathf.PI / div)
                return i;
        }

        // If no segment matches, 0, the delete segment, is returned.
        return 0;
    }
    #endregion
}
