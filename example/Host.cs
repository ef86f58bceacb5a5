// The host's part, which the engine does for a real build: it builds the scene the game's scripts look for, sets
// their inspector values, starts it with a first frame, and runs frames through the engine stand-in's player loop
// with input from its caller.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using fenrolio;

public class Host
{
    public const float FrameStep = 0.02f;
    public const int Width = 768, Height = 1024;

    public Host()
    {
        PlayerLoop.Reset();
        Screen.width = Width;
        Screen.height = Height;

        GameObject camera = new GameObject("Main Camera");
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 0, -10);

        GameObject batcher = new GameObject("UIQuadBatcher");
        batcher.AddComponent<UIQuadManager>().m_ReserveQuads = 512;
        batcher.AddComponent<UIQuadBatcher>();

        // CheckOrientation grows the camera until this box, the layout with 4 units to spare above and below, is in
        // the view at size 516, and settles 4 short of that: at 512 one layout unit is one screen pixel.
        GameObject outline = new GameObject("Outline");
        outline.AddComponent<MeshRenderer>();
        Mesh box = new Mesh { vertices = new[] { new Vector3(-Width / 2f, -516, -0.5f), new Vector3(Width / 2f, 516, 0.5f) } };
        box.RecalculateBounds();
        outline.AddComponent<MeshFilter>().sharedMesh = box;

        GameObject managers = new GameObject("Managers");
        managers.AddComponent<CAtlasManager>().m_AtlasData.Add(new CAtlasManager.AtlasData
            { m_AtlasData = (TextAsset)Resources.Load("atlas/atlas"), m_BaseFolder = "atlas/" });
        managers.AddComponent<CFontManager>().m_Fonts.Add(new CFontManager.CFontData
            { m_Name = "96AgencyFB", m_FontXmlFile = (TextAsset)Resources.Load("fonts/96AgencyFB_fontdata"), m_BaseFolder = "fonts/" });
        managers.AddComponent<CAudio>();
        managers.AddComponent<CAdvertising>();
        managers.AddComponent<CGame_Controller>();
        Game game = managers.AddComponent<Game>();
        game.m_fDesignedWidth = Width;
        game.m_fDesignedHeight = Height;
        Frame();
    }

    public void Frame()
    {
        PlayerLoop.Frame(FrameStep);
        Input.mouseButtonUp = false;
        Input.keysHeld.Clear();
    }

    public void Wait(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds / FrameStep); i++)
            Frame();
    }

    /// <summary>A tap at a layout point (origin top-left, y down): pressed for one frame, let go the next.</summary>
    public void Click(float x, float y)
    {
        Camera camera = Game.Instance.CameraPtr.Get();
        Vector3 world = new Vector3(x - Width / 2f, Height / 2f - y, 0) - camera.transform.position;
        Input.mousePosition = new Vector3((world.x / (camera.orthographicSize * camera.aspect) + 1f) * Screen.width / 2f,
                                          (world.y / camera.orthographicSize + 1f) * Screen.height / 2f, 0);
        Input.mouseButtonHeld = true;
        Frame();
        Input.mouseButtonHeld = false;
        Input.mouseButtonUp = true;
        Frame();
    }

    public void Key(KeyCode key)
    {
        Input.keysHeld.Add(key);
        Frame();
    }

    public void Quit()
    {
        PlayerLoop.Quit();
    }

    /// <summary>The visible texts, each read back from its letter quads, by their layout position.</summary>
    public List<(string Text, int X, int Y)> Texts()
    {
        var texts = new List<(string, int, int)>();
        List<CLargeBitmapFont.Letter> glyphs = CFontManager.Instance.Find("96AgencyFB").LetterData;
        foreach (Transform batch in Batches().Where(b => b.gameObject.name.StartsWith("QuadBatch_Text_")))
        {
            Mesh mesh = batch.gameObject.GetComponent<MeshFilter>().sharedMesh;
            var letters = VisibleQuads(mesh).Select(q => (glyphs.First(g => g.Left == mesh.uv[q].x && g.Top == mesh.uv[q].y).Code,
                                                          Centre: (mesh.vertices[q] + mesh.vertices[q + 2]) * 0.5f)).ToList();
            if (letters.Count == 0)
                continue;
            string text = new string(letters.Select(l => (char)l.Code).ToArray());
            float x = (letters.Min(l => l.Centre.x) + letters.Max(l => l.Centre.x)) / 2f;
            texts.Add((text, (int)Math.Round(x + Width / 2f), (int)Math.Round(Height / 2f - letters[0].Centre.y)));
        }
        return texts;
    }

    public string Show()
    {
        StringBuilder screen = new StringBuilder("Game: " + Game.Instance.State);
        if (Game.Instance.Title != null)
            screen.Append(", Title: " + Game.Instance.Title.State);
        if (Game.Instance.Main != null)
            screen.Append(", Main: " + Game.Instance.Main.State + ", Round: " + Game.Instance.Main.Round);
        screen.AppendLine();
        foreach (var text in Texts())
            screen.AppendLine("  text \"" + text.Text + "\" at " + text.X + "," + text.Y);
        foreach (Transform batch in Batches().Where(b => !b.gameObject.name.StartsWith("QuadBatch_Text_")))
        {
            if (VisibleQuads(batch.gameObject.GetComponent<MeshFilter>().sharedMesh).Any())
                screen.AppendLine("  batch " + batch.gameObject.name);
        }
        foreach (string label in GUI.Labels)
            screen.AppendLine("  label " + label);
        return screen.ToString();
    }

    static IEnumerable<Transform> Batches()
    {
        Transform root = GameObject.Find("UIQuadBatcher").transform;
        for (int i = 0; i < root.childCount; i++)
        {
            Transform batch = root.GetChild(i);
            if (batch.gameObject.activeInHierarchy && batch.gameObject.GetComponent<MeshFilter>() != null)
                yield return batch;
        }
    }

    /// <summary>The first vertex of each quad that is drawn: not faded out and not scaled to nothing.</summary>
    static IEnumerable<int> VisibleQuads(Mesh mesh)
    {
        for (int q = 0; q + 3 < mesh.vertices.Length; q += 4)
        {
            if (mesh.colors[q].a > 0f && mesh.vertices[q] != mesh.vertices[q + 2])
                yield return q;
        }
    }
}
