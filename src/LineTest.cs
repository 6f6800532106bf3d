/*
 * Draws a pair of plot axes in this object's local space. Start builds one Vectrosity line through
 * three corners of a fixed rectangle: top-left, then bottom-left, then bottom-right. It then hands
 * the line to Vectrosity to keep drawing. The boundary constants define that rectangle.
 */
using UnityEngine;
using Vectrosity;
using System.Collections.Generic;

public class LineTest : MonoBehaviour
{
    public Color AXES_GREY = TWMath.ColorFromHex(0x44444488);
    public Color GRID_LINES = TWMath.ColorFromHex(0x88888888);
    public Color LABEL_COLOR = TWMath.ColorFromHex(0x44444400 + 0xff);

    /// <summary>
    /// Plot rectangle in local units: x runs from LEFT_BOUNDARY to RIGHT_BOUNDARY (0.3 to 4.5) and
    /// y from BOTTOM_BOUNDARY to TOP_BOUNDARY (0 to 3.7), so the axes meet at (0.3, 0).
    /// </summary>
    private const float RIGHT_BOUNDARY = 4.5f;
    private const float LEFT_BOUNDARY = 0.3f;
    private const float LEFT_OVERHANG = 0.1f;
    private const float TOP_BOUNDARY = 3.7f;
    private const float BOTTOM_BOUNDARY = 0f;
    private const float BOTTOM_OVERHANG = 0.1f;
    private const float BOTTOM_PADDING = 1f;
    private const int MAX_VALUE_GRIDLINES = 10;

    private static Color LEVEL_ONE = TWMath.ColorFromHex(0x32D132FF);
    private static Color LEVEL_TWO = TWMath.ColorFromHex(0x25DDD4FF);
    private static Color LEVEL_THREE = TWMath.ColorFromHex(0xD39EFFFF);
    private static Color LEVEL_FOUR = TWMath.ColorFromHex(0xEAB135FF); 
    private static Color LEVEL_FIVE = TWMath.ColorFromHex(0xD1D100FF); 

    /// <summary>
    /// Five entries in order, so index 0 gives LEVEL_ONE and index 4 gives LEVEL_FIVE; any index
    /// outside 0 to 4 throws.
    /// </summary>
    private static List<Color> NAME_COLOR_BY_LEVEL = new List<Color> { LEVEL_ONE, LEVEL_TWO, LEVEL_THREE, LEVEL_FOUR, LEVEL_FIVE };
    private static Vector3 BOTTOM_LABEL_OFFSET = new Vector3(.175f, -.05f, 0);
    private static Vector3 LEFT_LABEL_OFFSET = new Vector3(-.05f, 0, 0);

    private Effect effect;
    private DrugSpec ingredient;
    private Demandable demandable;
    private VectorLine axes;
    private static int[] INTERVALS = new int[] { 1, 2, 5, 10, 20, 25, 50 };

    private List<tk2dTextMesh> valueLabels = new List<tk2dTextMesh>();
    private List<tk2dTextMesh> monthLabels = new List<tk2dTextMesh>();

    void Start()
    {
        // The three points form one continuous line with two segments, the vertical axis down to
        // the corner and the horizontal axis out to the right, and Joins.Weld joins them at that
        // corner; width is 2 and no material is given.
        axes = new VectorLine("Axes", new List<Vector3>{
            new Vector3(LEFT_BOUNDARY, TOP_BOUNDARY, 0),
            new Vector3(LEFT_BOUNDARY, BOTTOM_BOUNDARY, 0),
            new Vector3(RIGHT_BOUNDARY, BOTTOM_BOUNDARY, 0),
        }, null, 2, LineType.Continuous, Joins.Weld);
        axes.color = Color.blue;
        // Points are read through this transform, so moving, scaling or rotating the object
        // carries the axes with it.
        axes.drawTransform = transform;
        // Draw3DAuto keeps the line redrawn automatically every frame.
        axes.Draw3DAuto();
    }

    // Update is called once per frame
    void Update()
    {
    }
}
