/*
 * Holds the placement, size, colour, scale, rotation, UV rectangle and visibility of a drawable
 * item, along with a parent/child tree and a list of animation curves. Property setters raise
 * per-property dirty flags, and setting OffsetPosition or OriginOffset also raises the general
 * Dirty flag. ProcessAnims is meant to run once per frame. It steps each curve by the game's frame
 * tick, writes the results into offsets, colour, scale and UV, drops finished curves and then adds
 * in the parent's complete position. Process and Render are empty hooks for subclasses to fill.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public class Baseitem
{
    //Rect parameters.
    Rect m_Rect;

    public Rect ItemRect
    {
        get { return m_Rect; }
        set { m_Rect = value; }
    }

    /// <summary>
    /// Pairs one kind of animated property with the curve that drives it; Add replaces the default
    /// curve created here with the caller's.
    /// </summary>
    public class TransformItem
    {
        //Transform type e.g. position, scale, rotation, colour
        enums._TRANSFORM m_Type;

        //Curve for the animation movement.
        public Graph.CLinear m_Transform = new Graph.CLinear();

        public enums._TRANSFORM TransformType
        {
            get { return m_Type; }
            set { m_Type = value; }
        }
    }

    //We only update what is dirty to save processing.
    public bool m_Dirty = false;
    bool m_IgnoreDirtyFlag = false;
    Baseitem m_Parent;

    /// <summary>
    /// Active animations, stepped in list order by ProcessAnims; when two of the same type write
    /// the same fields, the later one wins for that frame.
    /// </summary>
    List<TransformItem> m_Transforms = new List<TransformItem>();
    /// <summary>
    /// Written by Rotation animations and the Rotation property; kept apart from m_Angle, and
    /// changing it raises no dirty flag.
    /// </summary>
    public float m_RotationOffset = 0f;
    /// <summary>
    /// These per-property flags start true, so every property counts as changed until something
    /// clears them through the Dirty* properties.
    /// </summary>
    public bool m_DirtyPosition = true;
    public bool m_DirtyRotation = true;
    public bool m_DirtyScale = true;
    public bool m_DirtySize = true;
    public bool m_DirtyColour = true;

    public Vector2 m_Position = new Vector2();
    Vector2 m_OffsetPosition = new Vector2();

    Vector2 m_Size = new Vector2();
    Vector2 m_OriginOffset = new Vector2();
    public Color m_Colour = new Color(0.5f, 0.5f, 0.5f, 0.5f);
    public float m_Scale = 1.0f;
    public float m_Angle = 1.0f;
    public bool m_Visible = true;
    /// <summary>
    /// Full texture by default: origin 0,0 with width and height 1.
    /// </summary>
    Rect m_UV = new Rect(0, 0, 1, 1);
    List<Baseitem> m_Children;

    public Baseitem()
    {
        m_Children = new List<Baseitem>();
    }

    public bool DirtyPosition
    {
        get { return m_DirtyPosition; }
        set { m_DirtyPosition = value; }
    }

    public bool DirtyRotation
    {
        get { return m_DirtyRotation; }
        set { m_DirtyRotation = value; }
    }

    public bool DirtyScale
    {
        get { return m_DirtyScale; }
        set { m_DirtyScale = value; }
    }

    public bool DirtySize
    {
        get { return m_DirtySize; }
        set { m_DirtySize = value; }
    }

    public bool DirtyColour
    {
        get { return m_DirtyColour; }
        set { m_DirtyColour = value; }
    }

    public bool Dirty
    {
        get { return m_Dirty; }
        set { m_Dirty = value; }
    }

    /// <summary>
    /// Raises only DirtyPosition, unlike OffsetPosition, which also raises Dirty.
    /// </summary>
    public Vector2 Position
    {
        get { return m_Position; }
        set
        {
            m_Position = value;
            m_DirtyPosition = true;
        }
    }

    public Vector2 OffsetPosition
    {
        get { return m_OffsetPosition; }
        set
        {
            m_OffsetPosition = value;
            m_DirtyPosition = true;
            this.Dirty = true;
        }
    }

    public Vector2 Size
    {
        get { return m_Size; }
        set
        {
            m_Size = value;
            m_DirtySize = true;
        }
    }

    public Vector2 OriginOffset
    {
        get { return m_OriginOffset; }
        set
        {
            m_OriginOffset = value;
            this.Dirty = true;
        }
    }

    public Color Colour
    {
        get { return m_Colour; }
        set
        {
            m_Colour = value;
            m_DirtyColour = true;
        }
    }

    /// <summary>
    /// Edits the alpha channel in place; Color is a struct, so this changes one channel without
    /// replacing the whole Colour.
    /// </summary>
    public float Alpha
    {
        get { return m_Colour.a; }
        set
        {
            m_Colour.a = value;
            m_DirtyColour = true;
        }
    }

    public float Scale
    {
        get { return m_Scale; }
        set
        {
            m_DirtyScale = true;
            m_Scale = value;
        }
    }

    public float Angle
    {
        get { return m_Angle; }
        set
        {
            m_DirtyRotation = true;
            m_Angle = value;
        }
    }

    public bool Visible
    {
        get { return m_Visible; }
        set { m_Visible = value; }
    }

    public bool IgnoreDirtyFlag
    {
        get { return m_IgnoreDirtyFlag; }
        set { m_IgnoreDirtyFlag = value; }
    }

    /// <summary>
    /// Setting the UV rectangle raises no dirty flag, although UVScroll animations that change it
    /// mark the item Dirty through ProcessAnims.
    /// </summary>
    public Rect UV
    {
        get { return m_UV; }
        set
        {
            m_UV = value;
        }
    }


    /// <summary>
    /// Parent
    /// </summary>
    public Baseitem Parent
    {
        get { return m_Parent; }
        set { m_Parent = value; }
    }

    public List<Baseitem> Children
    {
        get { return m_Children; }
    }


    /// <summary>
    /// Reads and writes m_RotationOffset, not m_Angle, so it neither affects Angle nor raises
    /// DirtyRotation.
    /// </summary>
    public float Rotation
    {
        set { m_RotationOffset = value; }
        get { return m_RotationOffset; }
    }

    public int AnimCount
    {
        get { return m_Transforms.Count; }
    }

    public void DeleteAnims()
    {
        m_Transforms.Clear();
    }

    /// <summary>
    /// Stores the caller's curve, appends it to the list, then has it compute its percentages so it
    /// is prepared before the next ProcessAnims steps it.
    /// </summary>
    public void Add(enums._TRANSFORM _type, Graph.CLinear _graph)
    {
        TransformItem p = new TransformItem();
        p.TransformType = _type;
        p.m_Transform = _graph;
        m_Transforms.Add(p);

        p.m_Transform.CalculatePercentages();
    }

    /// <summary>
    /// Linear search returning the first animation of the given type, or null when none is active.
    /// </summary>
    public TransformItem GetAnimType(enums._TRANSFORM _type)
    {
        foreach (TransformItem p in m_Transforms)
        {
            if (p.TransformType == _type)
                return p;
        }

        return null;
    }



    /// <summary>
    /// Adds without checking for an earlier entry or an old parent, so adding the same child twice
    /// lists it twice.
    /// </summary>
    public void AddChild(Baseitem _child)
    {
        m_Children.Add(_child);
        _child.Parent = this;
    }

    /// <summary>
    /// Goes through the parent's AddChild, so the parent's Children list and this item's Parent are
    /// set together.
    /// </summary>
    public void SetParent(Baseitem _parent)
    {
        _parent.AddChild(this);
        this.Parent = _parent;
    }

    /// <summary>
    /// Own position plus the offset ProcessAnims built; that offset already contains the parent's
    /// complete position, so the sum runs up the whole chain.
    /// </summary>
    public Vector2 CompletePosition()
    {
        return m_Position + m_TransformOffset;
    }

    /// <summary>
    /// Centre of ItemRect rather than m_Position; for a rect at x 10, y 20, 100 wide and 40 high,
    /// this gives (60, 40).
    /// </summary>
    public Vector2 CompleteRectPosition()
    {

        Vector2 newPosition = new Vector2(0, 0);

        newPosition.x = ItemRect.x + ItemRect.width / 2f;
        newPosition.y = ItemRect.y + ItemRect.height /2f;

        return newPosition;
    }


    /// <summary>
    /// Rebuilt from zero by every ProcessAnims call and read by CompletePosition, including from
    /// children.
    /// </summary>
    public Vector2 m_TransformOffset = new Vector2();
    public Vector2 m_ScaleOffset = new Vector2();

    public void ProcessAnims()
    {

        Vector4 value = new Vector4();

        // Cleared first so that an item with no Position animation ends up with only the parent
        // part added below.
        m_TransformOffset.x = 0;
        m_TransformOffset.y = 0;

        foreach (TransformItem p in m_Transforms)
        {
            switch (p.TransformType)
            {
                case enums._TRANSFORM.Position:
                    {
                        // The frame tick times 1000 advances the curve, so a tick of 0.016 gives
                        // 16. A Position curve replaces the offset rather than adding to it, and
                        // raises only Dirty, not DirtyPosition.
                        p.m_Transform.Update(Game.Instance.FrameTick * 1000f, ref value);
                        m_TransformOffset.x = value.x;
                        m_TransformOffset.y = value.y;
                    }
                    break;
                case enums._TRANSFORM.Rotation:
                    {
                        p.m_Transform.Update(Game.Instance.FrameTick * 1000f, ref value);
                        m_RotationOffset = value.x;
                    }
                    break;
                case enums._TRANSFORM.Scale:
                    {
                        p.m_Transform.Update(Game.Instance.FrameTick * 1000f, ref value);
                        // Goes through the Scale property, so unlike the other cases this also
                        // raises DirtyScale.
                        Scale = value.x;
                    }
                    break;
                case enums._TRANSFORM.Fade:
                    {
                        p.m_Transform.Update(Game.Instance.FrameTick * 1000f, ref value);
                        m_Colour.a = value.x;
                    }
                    break;
                case enums._TRANSFORM.Colour:
                    {
                        p.m_Transform.Update(Game.Instance.FrameTick * 1000f, ref value);
                        m_Colour.r = value.x;
                        m_Colour.g = value.y;
                        m_Colour.b = value.z;
                    }
                    break;
                case enums._TRANSFORM.UVAnimation:
                    break;
                case enums._TRANSFORM.UVScroll:
                    {
                        p.m_Transform.Update(Game.Instance.FrameTick * 1000f, ref value);
                        m_UV.xMin = value.x;
                        m_UV.yMin = value.y;
                        m_UV.width = value.z;
                        m_UV.height = value.w;
                    }
                    break;

            }

            // Any active animation, whatever its type, marks the whole item Dirty; an item with
            // none leaves the flag as it was.
            this.Dirty = true;
        }

        if (m_Transforms.Count > 0)
        {
            // Walks backwards so RemoveAt does not shift the indices still to be checked.
            for (int i = m_Transforms.Count - 1; i > -1; i--)
            {
                if (m_Transforms[i].m_Transform.Delete)
                    m_Transforms.RemoveAt(i);
            }
        }

        // The parent's complete position is read as it stands now, so to use this frame's values a
        // parent must run ProcessAnims before its children.
        if (m_Parent != null)
        {
            m_TransformOffset += m_Parent.CompletePosition();
        }
    }

    public virtual void Process()
    {

    }

    public virtual void Render(bool _processanim)
    {

    }
}
