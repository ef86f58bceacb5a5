/*
 * Stores one hit shape, a rectangle or a circle, and tests points against it. AddArea and
 * AddCircle set Type and flip the y axis against Screen.height at the time of the call. Check then
 * tests a point against the stored shape of the current Type, and the polygon type always reports
 * a miss.
 */
using UnityEngine;


public class HotSpot
{
    //-------------------------------------------------
    //  Types of shapes against which we detect hits
    public enum _TYPE
    {
        eRect,
        eCircle,
        ePolygon
    };

    //
    Rect m_Area;
    Vector3 m_Circle;

    //
    _TYPE m_Type;

    //
    public Rect Area
    {
        get { return m_Area; }
    }
    //
    public Vector3 Circle
    {
        get { return m_Circle; }
    }
    //
    public _TYPE Type
    {
        get { return m_Type; }
        // Changing Type does not change the stored shapes: Check reads m_Area or m_Circle,
        // whichever matches the type.
        set { m_Type = value; }
    }

    //---------------------------------------------------
    public void AddArea( Rect _rect, bool _ignorescale )
    {
        //
        Type = _TYPE.eRect;

        //
        float _height = _rect.height;
        // With Screen.height 800 and a rect at y 100 with height 50 (yMax 150), the stored rect
        // spans y 650 to 700.
        _rect.yMin = Screen.height - _rect.yMax;
        _rect.yMax = _rect.yMin + _height;


        //
        m_Area = _rect;
    }

    //---------------------------------------------------
    public void AddCircle( float _x, float _y, float _radius )
    {
        //
        Type = _TYPE.eCircle;

        //
        m_Circle = new Vector3( _x, _y, _radius );
        // The circle keeps its radius in z, and only its centre y is flipped, so y 100 becomes 700
        // on an 800-pixel screen.
        m_Circle.y = Screen.height - m_Circle.y;
    }

    //---------------------------------------------------
    /// Returns true if the given point lies inside our hot spot,
    /// otherwise returns false.
    public bool Check( float _x, float _y, bool _pressed )
    {

        //
        switch ( Type)
        {
            // check if the point is inside the area
            case _TYPE.eRect:
            {
                // Edges count as inside on both axes.
                if (_x >= m_Area.xMin && _x <= m_Area.xMax)
                {
                    if (_y >= m_Area.yMin && _y <= m_Area.yMax)
                    {
                        return true;
                    }
                }
            }
                break;

            // check if the point is inside the circle
            case _TYPE.eCircle:
            {
                //
                Vector2 _circlePos = new Vector2( Circle.x, Circle.y );

                //
                Vector2 _checkPos = new Vector2( _x, _y );

                //
                float _distance = Vector2.Distance( _circlePos, _checkPos );

                //
                if ( _distance <= Circle.z )
                {
                    // A point exactly one radius from the centre counts as a hit.
                    return true;
                }
            }
            break;

            // polygons are not checked
            case _TYPE.ePolygon:
            {

            }
            // Polygon hot spots fall through to the final false.
            break;
        };

        return false;
    }
};
