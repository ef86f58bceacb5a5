/// <summary>
/// Enums shared by the quad layer and the animated items.
/// </summary>
public static class enums
{
    /// <summary>
    /// Where a quad's Position sits on the quad.
    /// </summary>
    public enum _ORIGIN
    {
        TopLeft,
        Center
    }

    /// <summary>
    /// What a Baseitem transform drives.
    /// </summary>
    public enum _TRANSFORM
    {
        Position,
        Rotation,
        Scale,
        Fade,
        Colour,
        UVAnimation,
        UVScroll
    }
}
