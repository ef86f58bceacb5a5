using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using fenrolio;

public class DrawingTests
{
    /// <summary>
    /// Builds a font from the loaded "96agencyfb" face at layout point (300, 200) with scale 1, so
    /// tests can compare glyph positions across alignments.
    /// </summary>
    static CLargeBitmapFont Font(string text, CLargeBitmapFont._Alignment alignment)
    {
        CLargeBitmapFont font = new CLargeBitmapFont();
        font.Reference(CFontManager.Instance.Find("96agencyfb"), false);
        font.SetDetails(text, new Vector2(300, 200), 1f, 0f, alignment, 0f);
        return font;
    }

    [Fact]
    public void FontAlignsBreaksLinesAndRebuildsForNewOrForcedText()
    {
        new Host();
        CLargeBitmapFont left = Font("00", CLargeBitmapFont._Alignment.LEFT);
        CLargeBitmapFont centre = Font("00", CLargeBitmapFont._Alignment.CENTER);
        CLargeBitmapFont right = Font("00", CLargeBitmapFont._Alignment.RIGHT);
        // Each "0" is 48 wide, so the first glyph's centre is at 300 + 24 = 324 and the second at
        // 372. Centre alignment shifts the glyph left by half the string width (324 - 48 = 276),
        // and right alignment shifts it by the full width (324 - 96 = 228).
        float width = left.PixelStringWidth;
        Assert.Equal(96f, width);
        Assert.Equal(324f, left.GetLetterQuad(0).Position.x);
        Assert.Equal(372f, left.GetLetterQuad(1).Position.x);
        Assert.Equal(324f - width / 2, centre.GetLetterQuad(0).Position.x);
        Assert.Equal(324f - width, right.GetLetterQuad(0).Position.x);

        // A '|' starts a new line, so the second glyph drops by one letter height.
        CLargeBitmapFont lines = Font("0|0", CLargeBitmapFont._Alignment.LEFT);
        Assert.Equal(200f, lines.GetLetterQuad(0).Position.y);
        Assert.Equal(200f + lines.DefaultLetterHeight, lines.GetLetterQuad(1).Position.y);
        Assert.Equal(348f, lines.GetLetterQuad(1).Position.x);

        CLargeBitmapFont spaced = Font("0 0", CLargeBitmapFont._Alignment.LEFT);
        float spacedX = spaced.GetLetterQuad(1).Position.x;
        // Setting the same position again must not move the glyph after a space.
        spaced.SetPosition(new Vector2(300, 200));
        Assert.Equal(spacedX, spaced.GetLetterQuad(1).Position.x);

        UIQuadObject first = left.GetLetterQuad(0);
        // The same text without the force flag keeps the existing quads. With the flag, the quads
        // are rebuilt and the old ones go back to the pool as unused.
        left.Text("00", false);
        Assert.Same(first, left.GetLetterQuad(0));
        left.Text("00", true);
        Assert.NotSame(first, left.GetLetterQuad(0));
        Assert.False(first.Used);
        left.LetterScaleOverride(1, 2f);
        Assert.Equal(2f, left.GetLetterQuad(1).GlobalScale);
        UIQuadObject shown = left.GetLetterQuad(0);
        // Empty text releases the shown quads.
        left.Text("", false);
        Assert.False(shown.Used);
        left.Text("SCORE", false);
        // A change of case alone still counts as new text.
        left.Text("score", false);
        Assert.Equal("score", left.TextString);

        // The right-aligned glyph centres are 228 and 276, each 48 wide. The first spans 204 to
        // 252, inside the 260-wide trim area, and keeps scale 1. The second spans 252 to 300,
        // crosses the trim edge, and is scaled to 0.
        right.TrimArea = new Rect(0, 0, 260, 400);
        right.ForceUpdate(false);
        Assert.Equal(1f, right.GetLetterQuad(0).GlobalScale);
        Assert.Equal(0f, right.GetLetterQuad(1).GlobalScale);
        right.SetColour(1f, 0f, 0f, 1f);
        Assert.Equal(new Color(1f, 0f, 0f, 1f), right.GetLetterQuad(1).Colour);
        right.Offset(new Vector2(5, 0));
        Assert.Equal(new Vector2(5, 0), right.GetLetterQuad(0).Offset);
        right.Hide();
        Assert.False(right.GetLetterQuad(0).QuadBatch.ObjectPtr.activeSelf);
        right.Show();
        Assert.True(right.GetLetterQuad(0).QuadBatch.ObjectPtr.activeSelf);

        // Destroying one font must leave the batch shared by the others intact. A face that was
        // never loaded is not found.
        left.Destroy();
        Assert.False(right.GetLetterQuad(0).QuadBatch == null);
        Assert.Null(CFontManager.Instance.Find("Arial"));
    }

    /// <summary>What the editor calls when the component's inspector values change.</summary>
    static void Validate(MonoBehaviour component)
    {
        // OnValidate is non-public, so it is reached by reflection.
        component.GetType().GetMethod("OnValidate", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(component, null);
    }

    [Fact]
    public void AtlasFlipsUVsAndFindsImagesByName()
    {
        new Host();
        CAtlasManager atlas = CAtlasManager.Instance;
        Atlas_Image background = atlas.Image("BACKGROUND.png", false);

        // The expected UV has y 0.5, so it is measured from the bottom of the 2048-pixel sheet.
        Assert.Equal(new Rect(0f, 0.5f, 0.375f, 0.5f), background.UV);
        Assert.Equal(2048, background.Sheet.TexturePtr.width);
        // Lookup ignores case and a missing ".png" only when the second argument is true.
        Assert.Null(atlas.Image("background", false));
        Assert.Same(background, atlas.Image("background", true));
        Assert.Equal(29, atlas.Filenames.Count);
        // With UpdateOnValidate set, validating reloads the atlas. The filename count is
        // unchanged, but the image objects are new.
        atlas.UpdateOnValidate = true;
        Validate(atlas);
        Assert.Equal(29, atlas.Filenames.Count);
        Assert.NotSame(background, atlas.Image("background.png", false));

        AtlasGraphicImage graphic = new GameObject().AddComponent<AtlasGraphicImage>();
        graphic.UpdateData(atlas.Filenames.IndexOf("grid.png"));
        Assert.Equal("grid.png", graphic.ImageData.Filename);
        // An index one past the end leaves the graphic on its previous image.
        graphic.UpdateData(atlas.Filenames.Count);
        Assert.Equal("grid.png", graphic.ImageData.Filename);
    }

    /// <summary>
    /// Vertices 0 and 2 are opposite corners, so their midpoint is the quad's centre.
    /// </summary>
    static Vector3 Centre(Mesh mesh) { return (mesh.vertices[0] + mesh.vertices[2]) * 0.5f; }

    [Fact]
    public void QuadsAreDrawnWhereTheLayoutPutsThemAndTheirPoolIsReused()
    {
        Host host = new Host();
        CQuadBatch batch = UIQuadBatcher.Instance.Add("Test", Util.UIMaterial(false));
        UIQuadObject quad = Util.BuildQuad("easy.png", 0f, batch, new Vector3(100, 200, 0));
        host.Frame();
        Mesh mesh = batch.ObjectPtr.GetComponent<MeshFilter>().sharedMesh;
        // Layout (100, 200) lands at mesh centre (-284, 312). The hit tests show a half-width
        // between 64 and 66 and a half-height of at least 29.
        Assert.Equal(new Vector3(-284, 312, 0), Centre(mesh));
        Assert.True(quad.IsClickWithinArea(new Vector3(-284 + 64, 312 + 29, 0)));
        Assert.False(quad.IsClickWithinArea(new Vector3(-284 + 66, 312, 0)));
        Assert.True(quad.IsClickWithinRadius(new Vector3(-284, 312 + 20, 0), 25));
        Assert.False(quad.IsClickWithinRadius(new Vector3(-284, 312 + 20, 0), 15));

        quad.Position = new Vector3(200, 200, 0);
        quad.Alpha = 0.25f;
        host.Frame();
        Assert.Equal(new Vector3(-184, 312, 0), Centre(mesh));
        Assert.Equal(0.25f, mesh.colors[0].a);
        Assert.True(quad.IsClickWithinArea(new Vector3(-184, 312, 0)));
        quad.RotationAngle = 90f;
        host.Frame();
        // After a 90° turn, vertex 0 sits 30 left of and 65 above the centre.
        Assert.Equal(new Vector3(-184 - 30, 312 + 65, 0), mesh.vertices[0]);
        quad.GlobalScale = 0f;
        host.Frame();
        // Scale 0 collapses every corner onto the centre.
        Assert.Equal(mesh.vertices[0], mesh.vertices[2]);

        UIQuadManager manager = UIQuadManager.Instance;
        int reserved = manager.m_ReserveQuads;
        // Adding quads until the reserve count changes fills the pool, so exactly one growth step
        // is observed.
        while (manager.m_ReserveQuads == reserved)
            manager.Add(null, null, 0f);
        Assert.Equal(reserved + 1, manager.m_ReserveQuads);
        // A deleted quad leaves its batch and is marked unused. The next Add reuses it without
        // growing the reserve. The next frame then rebuilds the emptied batch's mesh with no
        // vertices.
        manager.Delete(quad);
        Assert.False(quad.Used);
        Assert.Equal(0, batch.Count);
        Assert.True(manager.Add(null, null, 0f).Used);
        Assert.Equal(reserved + 1, manager.m_ReserveQuads);
        host.Frame();
        Assert.Empty(mesh.vertices);
    }

    [Fact]
    public void BatcherFindsTheFirstBatchOfANameAndForgetsDestroyedOnes()
    {
        new Host();
        UIQuadBatcher batcher = UIQuadBatcher.Instance;
        CQuadBatch first = batcher.Add("Twice", Util.UIMaterial(false));
        CQuadBatch second = batcher.Add("Twice", Util.UIMaterial(false));
        // Two batches may share a name, and Get returns the first one added.
        Assert.Same(first, batcher.Get("Twice"));
        Assert.Same(GameObject.Find("UIQuadBatcher").transform, first.ObjectPtr.transform.parent);

        UIQuadObject quad = Util.BuildQuad("logo.png", Util.UIMaterial(true), "logo.png", 0f);
        CQuadBatch own = batcher.AddToNewBatch("Own", quad);
        Assert.Same(own, quad.QuadBatch);
        Assert.Same(quad.MaterialPtr, own.ObjectPtr.renderer.sharedMaterial);
        batcher.AddToBatch("Twice", quad);
        Assert.Same(first, quad.QuadBatch);

        // Once the first batch is hidden, finding by name reaches the second.
        first.Show(false);
        Assert.Same(second.ObjectPtr, GameObject.Find("QuadBatch_Twice"));
        // Destroying the named batch also releases its quads, after which Get falls through to the
        // remaining batch.
        batcher.Destroy("Twice", true);
        Assert.Same(second, batcher.Get("Twice"));
        Assert.False(quad.Used);
        Assert.True(first.ObjectPtr == null);
    }

    [Fact]
    public void PsdViewerBuildsGroupsAndLayersFromItsLayout()
    {
        Host host = new Host();
        CPSDViewer viewer = new GameObject("Viewer").AddComponent<CPSDViewer>();
        // The viewer reads its layers from a layout asset whose images come from the atlas loaded
        // below. It builds them on the first frame.
        viewer.m_PSDData.Add(new CPSDViewer.CPSDDataFile { m_AtlasData = (TextAsset)Resources.Load("test/psd/layout"), m_BaseFolder = "test/psd/" });
        viewer.m_ReparentGroups.Add(new CPSDViewer.CReparent { m_Child = "UIQuadBatcher/PSD/Menu/Art", m_NewParent = "UIQuadBatcher/PSD" });
        CAtlasManager.AtlasLoadData loaded = new CAtlasManager.AtlasLoadData();
        CAtlasManager.Instance.Load("heet_atlas", "test/psd/", true, ref loaded);
        host.Frame();

        Assert.Equal(new[] { "Menu", "Menu/Art" }, viewer.m_Groups);
        CPSDViewer.CLayerItem start = viewer.GetLayer("Menu", "start.png");
        Assert.Equal(new Vector2(165, 230), start.Quad.Position);
        Assert.Equal(CAtlasManager.Instance.Image("easy.png", false).UV, start.Quad.UV);
        // Group and layer names match regardless of case.
        CPSDViewer.CLayerItem page = viewer.GetLayer("menu/art", "PAGE.png");
        Assert.Equal(new Vector2(380, 420), page.Quad.Size);
        // These two layers are expected to be left out of the build.
        Assert.Null(viewer.GetLayer("Menu", "sketch.png"));
        Assert.Null(viewer.GetLayer("", "*_note.png"));

        Mesh mesh = start.Quad.QuadBatch.ObjectPtr.GetComponent<MeshFilter>().sharedMesh;
        Assert.Same(GameObject.Find("UIQuadBatcher").transform, start.Quad.QuadBatch.ObjectPtr.transform.parent);
        int corner = start.Quad.QuadBatch.Quads.IndexOf(start.Quad) * 4;
        // The layer at layout centre (165, 230), 130 by 60, gives corners in the order
        // bottom-left, top-left, top-right, bottom-right.
        Assert.Equal(new[] { new Vector3(-284, 252, 0), new Vector3(-284, 312, 0), new Vector3(-154, 312, 0), new Vector3(-154, 252, 0) },
            mesh.vertices.Skip(corner).Take(4));
        Assert.Same(page.Quad.MaterialPtr, page.Quad.QuadBatch.MaterialPtr);
        Assert.NotSame(start.Quad.QuadBatch, page.Quad.QuadBatch);
        Assert.NotSame(start.Quad.MaterialPtr, viewer.GetLayer("", "dot.png").Quad.MaterialPtr);

        // Disabling a group zeroes the alpha of its own layers but not those of its subgroup. The
        // mesh colours pick this up on the next frame.
        viewer.EnableGroup("Menu", false);
        Assert.Equal(0f, start.Quad.Alpha);
        Assert.NotEqual(0f, page.Quad.Alpha);
        host.Frame();
        Assert.Equal(0f, mesh.colors[corner].a);
        viewer.EnableLayer("Menu", "start.png", true);
        Assert.Equal(1f, start.Quad.Alpha);

        Assert.Equal("Menu", viewer.GetGroup("Menu").name);
        // The reparent rule has moved Art from under Menu to directly under PSD.
        Assert.NotNull(GameObject.Find("UIQuadBatcher/PSD/Art"));
        Assert.Null(GameObject.Find("UIQuadBatcher/PSD/Menu/Art"));

        viewer.UpdateOnValidate = true;
        Validate(viewer);
        Transform batcher = GameObject.Find("UIQuadBatcher").transform;
        // Rebuilding on validate must not leave a second PSD object under the batcher.
        Assert.Single(Enumerable.Range(0, batcher.childCount), i => batcher.GetChild(i).gameObject.name == "PSD");
        Assert.NotNull(GameObject.Find("UIQuadBatcher/PSD/Art"));
    }
}
