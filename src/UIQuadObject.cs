using UnityEngine;
using fenrolio;

/// <summary>
/// One UI quad handed out by UIQuadManager and drawn through the CQuadBatch that holds it. Position is in the
/// designed layout (top-left origin, y down); SingleVerts and SingleUVs are worked out by UIQuadManager.CalcQuadArrays.
/// </summary>
public class UIQuadObject : Baseitem
{
    private string m_Name = string.Empty;
    private bool m_Used = false;
    private Material m_Material;
    private CQuadBatch m_QuadBatch;

    private Vector2 m_OriginalSize = Vector2.zero;
    private Vector2 m_Offset = Vector2.zero;
    private float m_GlobalScale = 1.0f;
    private float m_RotationAngle = 0.0f;
    private float m_ZOverride = 0.0f;
    private enums._ORIGIN m_Origin = enums._ORIGIN.Center;

    private Vector3[] m_SingleVerts = new Vector3[4];
    private Vector2[] m_SingleUVs = new Vector2[4];
    private Bounds m_RenderBounds;

    public string Name
    {
        get { return m_Name; }
        set { m_Name = value; }
    }

    /// <summary>
    /// Handed out by the manager and not yet given back.
    /// </summary>
    public bool Used
    {
        get { return m_Used; }
        set { m_Used = value; }
    }

    /// <summary>
    /// The material the quad was made with, used when the quad gets a batch of its own.
    /// </summary>
    public Material MaterialPtr
    {
        get { return m_Material; }
        set { m_Material = value; }
    }

    /// <summary>
    /// The batch that holds this quad, kept by CQuadBatch.Add and Remove.
    /// </summary>
    public CQuadBatch QuadBatch
    {
        get { return m_QuadBatch; }
        set { m_QuadBatch = value; }
    }

    public Vector2 OriginalSize
    {
        get { return m_OriginalSize; }
        set { m_OriginalSize = value; }
    }

    /// <summary>
    /// Moves the corners away from Position, in layout units.
    /// </summary>
    public Vector2 Offset
    {
        get { return m_Offset; }
        set { m_Offset = value; DirtyPosition = true; }
    }

    /// <summary>
    /// Scales the corners about the centre; 0 hides the quad.
    /// </summary>
    public float GlobalScale
    {
        get { return m_GlobalScale; }
        set { m_GlobalScale = value; DirtyScale = true; }
    }

    /// <summary>
    /// 90 for images stored turned in the atlas; it adds to RotationAngle.
    /// </summary>
    public float RotationOffset
    {
        get { return m_RotationOffset; }
        set { m_RotationOffset = value; DirtyRotation = true; }
    }

    /// <summary>
    /// The angle in degrees that CQuadBatch.Rebuild turns the corners by, RotationOffset included.
    /// </summary>
    public float RotationAngle
    {
        get { return m_RotationAngle + m_RotationOffset; }
        set { m_RotationAngle = value; DirtyRotation = true; }
    }

    public float ZOverride
    {
        get { return m_ZOverride; }
        set { m_ZOverride = value; DirtyPosition = true; }
    }

    public enums._ORIGIN Origin
    {
        get { return m_Origin; }
        set { m_Origin = value; DirtyPosition = true; }
    }

    /// <summary>
    /// Corners about the centre, in the order CQuadBatch.Rebuild reads them (1, 0, 3, 2): top-left,
    /// bottom-left, bottom-right, top-right.
    /// </summary>
    public Vector3[] SingleVerts
    {
        get { return m_SingleVerts; }
    }

    /// <summary>
    /// UVs for the mesh's four vertices in the order Rebuild adds them.
    /// </summary>
    public Vector2[] SingleUVs
    {
        get { return m_SingleUVs; }
    }

    /// <summary>
    /// Where the quad was last drawn, set by CQuadBatch.Rebuild in the batch's space.
    /// </summary>
    public Bounds RenderBounds
    {
        get { return m_RenderBounds; }
        set { m_RenderBounds = value; }
    }

    /// <summary>
    /// The UV rect from its left, bottom, right and top edges.
    /// </summary>
    public void SetUV(float _left, float _bottom, float _right, float _top)
    {
        SetUV(new Rect(_left, _bottom, _right - _left, _top - _bottom));
    }

    public void SetUV(Rect _uv)
    {
        UV = _uv;
        Dirty = true;
    }

    /// <summary>
    /// True when the point lies inside the box where the quad was drawn.
    /// </summary>
    public bool IsClickWithinArea(Vector3 _point)
    {
        Vector3 _centre = m_RenderBounds.center;
        Vector3 _extents = m_RenderBounds.extents;
        return System.Math.Abs(_point.x - _centre.x) <= System.Math.Abs(_extents.x) &&
               System.Math.Abs(_point.y - _centre.y) <= System.Math.Abs(_extents.y);
    }

    /// <summary>
    /// True when the point lies within the radius of the centre where the quad was drawn.
    /// </summary>
    public bool IsClickWithinRadius(Vector3 _point, float _radius)
    {
        return Vector2.Distance(m_RenderBounds.center, _point) <= _radius;
    }
}
