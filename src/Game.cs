/*
 * Runs the game's top-level loop. One Game component acts as a singleton that owns preferences,
 * logging, the camera, the UI material and an on-screen debug panel, and it steps a state machine
 * that creates, updates and destroys the title and main-game objects. Update measures the frame
 * tick that other code reads through FrameTick, records the touch position in screen and world
 * space, and recomputes the camera frustum planes. FixedUpdate fits the orthographic camera to an
 * object named Outline and forwards to the current screen's FixedUpdate. Background quads and
 * fonts are built lazily once the atlas manager exists, while CDebug draws per-frame quad counters
 * that other code increments.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
using fenrolio;

/// <summary>
/// The counters are totals since the last Render, which draws them and then sets them back to zero.
/// </summary>
public class CDebug
{
    public int m_QuadRebuildsPerFrame = 0;
    public int m_QuadBatchesRebuiltPerFrame = 0;
    public int m_QuadsReservedAndUsed = 0;
    /// <summary>
    /// The label rectangles use Screen.width at construction, so they stay where they are if the
    /// screen width changes later.
    /// </summary>
    Rect m_QuadRebuilds = new Rect(Screen.width - 234, 35, 200, 16);
    Rect m_QuadBatchRebuilds = new Rect(Screen.width - 234, 50, 200, 16);
    Rect m_QuadsReservedAndUsedRect = new Rect(Screen.width - 234, 65, 200, 16);
    GUIStyle m_RightAligned = new GUIStyle();

    public CDebug()
    {
    }

    /// <summary>
    /// Must run before Render so the labels come out right-aligned and white.
    /// </summary>
    public void Initialise()
    {
        m_RightAligned.alignment = TextAnchor.MiddleRight;
        m_RightAligned.normal.textColor = new Color(1, 1, 1, 1);
    }

    public void Render()
    {
        GUI.Label(m_QuadRebuilds, "Quad Rebuilds Per Frame: " + m_QuadRebuildsPerFrame, m_RightAligned);
        GUI.Label(m_QuadBatchRebuilds, "Quad Batches Rebuilt Per Frame: " + m_QuadBatchesRebuiltPerFrame, m_RightAligned);
        // Reads UIQuadManager.Instance directly, so rendering needs that manager to exist.
        GUI.Label(m_QuadsReservedAndUsedRect, "Quads Used And Reserved: " + m_QuadsReservedAndUsed + " / " + UIQuadManager.Instance.m_ReserveQuads, m_RightAligned);

        m_QuadRebuildsPerFrame = 0;
        m_QuadBatchesRebuiltPerFrame = 0;
        m_QuadsReservedAndUsed = 0;
    }


    public void Destroy()
    {

    }
}

public class Game : MonoBehaviour
{
    /// <summary>
    /// Update handles Loading, TitleScreen, PreGameDialog, MainGame and GameOver; None and
    /// PostScore have no case, so the game stays in them until SetState is called elsewhere.
    /// </summary>
    public enum _STATE
    {
        None,
        Loading,
        TitleScreen,
        MainGame,
        PreGameDialog,
        GameOver,
        PostScore,
    }

    public enum _GameLevel
    {
        Easy,
        Medium,
        Hard
    }

    public _STATE m_State = _STATE.Loading;
    _GameLevel m_GameLevel = _GameLevel.Easy;
    public bool m_AllowOnScreenLogging = true;
    public bool m_ShowDebugInfo = true;


    public _GameLevel GameLevel
    {
        get { return m_GameLevel; }
        set { m_GameLevel = value; }
    }

    /// <summary>
    /// Stays false until InitialiseGraphics finds an atlas manager, so Update retries the build
    /// every frame until then.
    /// </summary>
    bool m_InitialisedGameGraphics = false;
    CQuadBatch m_BackgroundBatch = null;
    UIQuadObject m_MainOverlay;
    UIQuadObject m_Grid;
    UIQuadObject m_FormulaBar;
    UIQuadObject m_TopBorder;
    UIQuadObject m_BottomBorder;
    UIQuadObject m_TimerBar;
    Vector2 m_ClickedPosition = Vector3.zero;
    Vector3 m_ConvertedPos = Vector3.zero;
    CLargeBitmapFont m_ScoreFont = null;
    CLargeBitmapFont m_ValueFont = null;
    CLargeBitmapFont m_FormulaFont = null;

    public UIQuadObject TimerBar
    {
        get { return m_TimerBar; }
    }

    public CLargeBitmapFont ScoreFont
    {
        get { return m_ScoreFont; }
    }

    public CLargeBitmapFont ValueFont
    {
        get { return m_ValueFont; }
    }

    public CLargeBitmapFont FormulaFont
    {
        get { return m_FormulaFont; }
    }

    /// <summary>
    /// Does nothing while CAtlasManager.Instance is null; all six quads share one batch, which
    /// DestroyGraphics releases in one call.
    /// </summary>
    void InitialiseGraphics()
    {
        if (CAtlasManager.Instance != null)
        {
            m_BackgroundBatch = UIQuadBatcher.Instance.Add("General", Util.UIMaterial(false));

            m_TimerBar = Util.BuildQuad("Main/TimerBar", Util.UIMaterial(false), "timer_bar.png", 0f, m_BackgroundBatch);
            m_TimerBar.Position = new Vector3(247f, 100f, 0f);

            m_MainOverlay = Util.BuildQuad("Main/Overlay", Util.UIMaterial(false), "background.png", 0f, m_BackgroundBatch);
            m_MainOverlay.Position = new Vector3(384f, 512f, 0f);

            m_Grid = Util.BuildQuad("Main/Grid", Util.UIMaterial(false), "grid.png", 0f, m_BackgroundBatch);
            m_Grid.Position = new Vector3(383f, 556f, 0f);

            m_FormulaBar = Util.BuildQuad("Main/FormulaBar", Util.UIMaterial(false), "formula_bar.png", 0f, m_BackgroundBatch);
            m_FormulaBar.Position = new Vector3(384f, 210f, 0f);

            m_TopBorder = Util.BuildQuad("Main/TopBorder", Util.UIMaterial(false), "top_border.png", 0f, m_BackgroundBatch);
            m_TopBorder.Position = new Vector3(384f, -51f, 0);

            m_BottomBorder = Util.BuildQuad("Main/BottomBorder", Util.UIMaterial(false), "bottom_border.png", 0f, m_BackgroundBatch);
            m_BottomBorder.Position = new Vector3(384f, 1075f, 0);

            m_ScoreFont = new CLargeBitmapFont();
            m_ScoreFont.Reference(CFontManager.Instance.Find("96AgencyFB"), false);
            m_ScoreFont.SetColour(1f, 1f, 1f, 1f);
            m_ScoreFont.SetDetails("00000000", new Vector2(374, 39), 0.5f, 1.0f, CLargeBitmapFont._Alignment.CENTER, -200.0f);

            m_ValueFont = new CLargeBitmapFont();
            m_ValueFont.Reference(CFontManager.Instance.Find("96AgencyFB"), false);
            m_ValueFont.SetColour(1f, 1f, 1f, 1f);
            m_ValueFont.SetDetails("0000", new Vector2(622, 44), 0.75f, 1.0f, CLargeBitmapFont._Alignment.CENTER, -200.0f);

            m_FormulaFont = new CLargeBitmapFont();
            m_FormulaFont.Reference(CFontManager.Instance.Find("96AgencyFB"), false);
            m_FormulaFont.SetColour(1f, 1f, 1f, 1f);
            m_FormulaFont.SetDetails(string.Empty, new Vector2(312, 164), 0.5f, 1.0f, CLargeBitmapFont._Alignment.CENTER, -200.0f);

            // Needs CAudio to have started, since its Instance is set in its Start; every sound
            // added afterwards is scaled by 0.04.
            CAudio.Instance.GlobalVolume = 0.04f;
            m_InitialisedGameGraphics = true;
        }

    }

    public void ShowGraphics(bool _value)
    {

    }

    void UpdateGraphics()
    {

    }

    /// <summary>
    /// Leaves m_InitialisedGameGraphics true, so Update does not rebuild the graphics after this
    /// runs.
    /// </summary>
    void DestroyGraphics()
    {
        Util.Destroy(ref m_ScoreFont);
        Util.Destroy(ref m_ValueFont);
        Util.Destroy(ref m_FormulaFont);

        UIQuadBatcher.Instance.Destroy(m_BackgroundBatch, true);
    }

    static Game m_Instance = null;
    public static Game Instance
    {
        get { return m_Instance; }
    }

    Logging m_pLogging;
    public Logging Log
    {
        get { return m_pLogging; }
    }

    public Game_Camera m_pCamera = null;

    public Game_Camera CameraPtr
    {
        get { return m_pCamera; }
    }

    Game_Title m_pTitle = null;

    public Game_Title Title
    {
        get { return m_pTitle; }
    }

    Game_Main m_pMain = null;
    public Game_Main Main
    {
        get { return m_pMain; }
    }

    public _STATE State
    {
        get { return m_State; }
        set { m_State = value; }
    }

    public bool AllowOnScreenLogging
    {
        get { return m_AllowOnScreenLogging; }
        set { m_AllowOnScreenLogging = value; }
    }

    Material m_UIMaterial;

    public Material UIMaterial
    {
        get { return m_UIMaterial; }
    }

    CDebug m_DebugInfo;

    public CDebug DebugInfo
    {
        get { return m_DebugInfo; }
    }

    CPlayerPrefs m_PlayerPrefs;

    public CPlayerPrefs PlayerPrefs
    {
        get { return m_PlayerPrefs; }
    }

    public Vector3 ClickedPosition
    {
        get { return m_ClickedPosition; }
    }

    public Vector3 ConvertedPos
    {
        get { return m_ConvertedPos; }
    }

    /// <summary>
    /// Graphics are destroyed first so the assets they used are no longer referenced when unused
    /// assets are unloaded.
    /// </summary>
    public void DestroyAssets()
    {
        DestroyGraphics();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Sets the singleton first; StartScreenScale seeds the camera size search and StartGameTimer
    /// starts the FPS window.
    /// </summary>
    void Start()
    {
        m_Instance = this;
        m_PlayerPrefs = new CPlayerPrefs();
        m_PlayerPrefs.Initialise();

        m_UIMaterial = new Material(Shader.Find("Custom/UIShader"));

        m_pLogging = new Logging();
        m_pTitle = null;

        m_pCamera = new Game_Camera();
        m_pCamera.Initialise();

        m_DebugInfo = new CDebug();
        m_DebugInfo.Initialise();

        StartScreenScale();
        StartGameTimer();
    }

    /// <summary>
    /// Runs on the physics step, which can happen several times or not at all per rendered frame,
    /// so the camera size search advances once per fixed step.
    /// </summary>
    void FixedUpdate()
    {
        CheckOrientation();
        switch (m_State)
        {
            case _STATE.TitleScreen:
                {
                    if (m_pTitle != null)
                        m_pTitle.FixedUpdate();
                }
                break;
            case _STATE.MainGame:
                {
                    if (m_pMain != null)
                        m_pMain.FixedUpdate();
                }
                break;
        }
        UpdateGraphics();
    }

    /// <summary>
    /// Recomputed each Update from the current camera; it is null until the first Update, so
    /// CheckOrientation skips its size search until then.
    /// </summary>
    Plane[] m_Planes = null;

    void Update()
    {
        if (!m_InitialisedGameGraphics)
            InitialiseGraphics();

        UpdateGameTimer();

        if (CGame_Controller.Instance != null)
            if (CGame_Controller.Instance.Touch != null)
            {
                // Touch position in screen coordinates; the Vector2 reaches ScreenToWorldPoint as
                // a Vector3 with z 0.
                CGame_Controller.Instance.Touch.Position(ref m_ClickedPosition);

                m_ConvertedPos = Game.Instance.CameraPtr.Get().ScreenToWorldPoint(m_ClickedPosition);
            }

        m_Planes = GeometryUtility.CalculateFrustumPlanes(CameraPtr.Get());

        // Transitions take effect on the next Update: Loading moves to TitleScreen, PreGameDialog
        // builds the main game if needed and moves to MainGame, and GameOver destroys it and
        // returns to TitleScreen.
        switch (m_State)
        {
            case _STATE.Loading:
                {
                    SetState(_STATE.TitleScreen);
                }
                break;
            // The first TitleScreen frame only creates and initialises the title; the title is
            // first updated on the following frame.
            case _STATE.TitleScreen:
                {
                    if (m_pTitle != null)
                        m_pTitle.Update();
                    else
                    {
                        m_pTitle = new Game_Title();
                        m_pTitle.Initialise();
                    }
                }
                break;
            case _STATE.PreGameDialog:
                {

                    if (m_pMain == null)
                    {
                        m_pMain = new Game_Main();
                        m_pMain.Initialise();
                    }
                    SetState(_STATE.MainGame);
                }
                break;
            case _STATE.MainGame:
                {
                    // The title is released on the first MainGame frame rather than when the title
                    // state is left.
                    if (m_pTitle != null)
                    {
                        m_pTitle.Destroy();
                        m_pTitle = null;
                    }

                    if (m_pMain != null)
                        m_pMain.Update();
                }
                break;
            case _STATE.GameOver:
                {
                    if (m_pMain != null)
                    {
                        m_pMain.Destroy();
                        m_pMain = null;
                    }
                    SetState(_STATE.TitleScreen);
                }
                break;
        }
    }

    void OnGUI()
    {
        // OnGUI also runs for layout and input events; drawing and resetting the debug counters
        // only on Repaint keeps both to once per frame, where resetting on the other events would
        // show zeros.
        if (Event.current.type.Equals(EventType.Repaint))
        {
            if (this.m_pLogging != null)
                this.m_pLogging.Render();

            ShowFPS();
            if (m_ShowDebugInfo)
                m_DebugInfo.Render();
        }
    }

    public void SetState(_STATE _state)
    {
        this.m_State = _state;
    }

    /// <summary>
    /// Saves preferences before releasing them; the UI material was created in code by Start, so it
    /// is destroyed here.
    /// </summary>
    void OnApplicationQuit()
    {
        m_PlayerPrefs.Save();
        m_PlayerPrefs.Destroy();
        m_PlayerPrefs = null;

        m_DebugInfo.Destroy();
        m_DebugInfo = null;

        DestroyImmediate(m_UIMaterial);
    }

    /// <summary>
    /// FPS averaging window: accum sums per-frame rates, frames counts them, and timeleft is what
    /// remains of the 0.5 second window.
    /// </summary>
    float accum = 0f;
    int frames = 0;
    float timeleft = 0f;
    float updateInterval = 0.5f;
    float prevTime;
    int m_FPS = 0;
    float m_FrameTick = 0f;
    float m_ActualFrameTick = 0f;

    public float FrameTick
    {
        get { return m_FrameTick; }
        set { m_FrameTick = value; }
    }

    public float ActualFrameTick
    {
        get { return m_ActualFrameTick; }
        set { m_ActualFrameTick = value; }
    }

    Rect m_FPSRect = new Rect(Screen.width - 90, 10, 100, 100);
    public bool m_ShowFPS = false;


    void StartGameTimer()
    {
        timeleft = updateInterval;
        prevTime = updateInterval;
    }

    void UpdateGameTimer()
    {

        // prevTime takes timeleft just before the subtraction, so FrameTick always equals
        // Time.deltaTime.
        prevTime = timeleft;


        timeleft -= Time.deltaTime;
        // Each frame adds its own rate, timeScale over deltaTime.
        accum += Time.timeScale / Time.deltaTime;
        ++frames;

        m_FrameTick = prevTime - timeleft;

        if (timeleft <= 0.0)
        {
            // At a steady 0.02 seconds per frame and time scale 1, each frame adds 50, the window
            // closes after about 25 frames and m_FPS becomes 1250 / 25 = 50.
            m_FPS = (int)(accum / frames);

            // The window restarts at the full 0.5 seconds, dropping any overshoot below zero.
            timeleft = updateInterval;
            accum = 0.0F;
            frames = 0;
        }
    }

    void ShowFPS()
    {
        if (m_ShowFPS)
        {
            GUI.Label(m_FPSRect, "FPS: " + m_FPS.ToString());
        }
    }

    public Plane[] CameraPlanes
    {
        get { return m_Planes; }
    }

    ScreenOrientation m_Orientation;

    /// <summary>
    /// The design height seeds the camera search: StartScreenScale sets m_NewSize to 768 / 2 * 0.5
    /// = 192.
    /// </summary>
    public float m_fDesignedWidth = 1024.0f;
    public float m_fDesignedHeight = 768.0f;
    float m_NewSize = 1;
    /// <summary>
    /// Zero marks the fitted size as not yet found.
    /// </summary>
    float m_ActualSize = 0f;
    bool m_FoundSize = false;

    public int m_CameraStartZoomSpeed = 5;

    public ScreenOrientation Orientation
    {
        get { return m_Orientation; }
    }

    public float NewSize
    {
        get { return m_NewSize; }
    }

    public float ActualSize
    {
        get { return m_ActualSize; }
    }

    public bool FoundScreenSize
    {
        get { return m_FoundSize; }
    }

    private void StartScreenScale()
    {
        m_NewSize = m_fDesignedHeight / 2.0f * 0.5f;
    }

    /// <summary>
    /// Grows the orthographic size by 1 per call until both corners of Outline's bounds lie inside
    /// the frustum, then backs off by m_CameraStartZoomSpeed and holds that size. The planes come
    /// from the last Update, so each test sees a size set on an earlier call.
    /// </summary>
    public bool CheckOrientation()
    {
        if (Game.Instance.CameraPlanes != null)
        {
            if (m_ActualSize == 0f)
            {
                GameObject p = GameObject.Find("Outline");
                if (p != null)
                {
                    // Both corners of the outline's box must be in view, not a mere overlap.
                    Bounds outline = p.renderer.bounds;
                    if (GeometryUtility.TestPlanesAABB(Game.Instance.CameraPlanes, new Bounds(outline.min, Vector3.zero)) &&
                        GeometryUtility.TestPlanesAABB(Game.Instance.CameraPlanes, new Bounds(outline.max, Vector3.zero)))
                    {
                        // If the test first passes when m_NewSize is 200, the camera is held at
                        // 195 from then on.
                        m_ActualSize = m_NewSize - m_CameraStartZoomSpeed;
                    }
                    else
                    {
                        Game.Instance.CameraPtr.Get().orthographicSize = m_NewSize;
                        m_NewSize += 1;
                    }
                }
            }
            else
            {
                Game.Instance.CameraPtr.Get().orthographicSize = m_ActualSize;
            }
        }

        // A square screen counts as landscape, and the method returns false in every case.
        if (Screen.width < Screen.height)
        {
            m_Orientation = ScreenOrientation.Portrait;
        }
        else
        {
            m_Orientation = ScreenOrientation.LandscapeLeft;
        }

        return false;
    }
}
