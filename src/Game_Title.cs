/*
 * Drives the title menu and its help overlay. Initialise only creates the batch; the graphics are
 * built in FixedUpdate once Game.Instance.ActualSize is positive, with a null m_Easy meaning they
 * are not built yet. The notes panel then slides in, after which Update accepts taps. A difficulty
 * tap sets the game level, marks the button and starts the slide-out that ends in the pre-game
 * dialog. How To Play switches to the help state. Each frame the help overlay is either updated as
 * the active screen or faded out in the background, and its back button sets State back to
 * TitleScreen.
 */
using UnityEngine;

public class Game_Title
{
	#region Enums
	public enum _State
	{
		TitleScreen = 0,
		HelpScreen,
	};
	#endregion
	
	#region Private Variables
	private Game_Title._State m_State;
	
	private fenrolio.CQuadBatch m_TitleBatch = null;
	
	private UIQuadObject m_Easy = null;
	private UIQuadObject m_Medium = null;
	private UIQuadObject m_Hard = null;
	private UIQuadObject m_HowToPlay = null;
	private UIQuadObject m_Notes = null;
	private UIQuadObject m_Pressed = null;
	private UIQuadObject m_PressedInfo = null;
	
	private Vector3 m_NotesPosition = new Vector3(1280.0f, 880.0f, 0.0f);
	
	private bool m_StartAnim = false;
	private bool m_Initialising = true;
	
	private float m_SelectedAlpha = 0.0f;
	
	private CHelp m_Help = null;
	#endregion
	
	#region Private Functions
	private void LoadGraphics()
	{
		Util.BuildQuad("name_f.png", -100.0f, m_TitleBatch, new Vector3(152.0f, 310.0f, 0.0f));
		Util.BuildQuad("name_o.png", -100.0f, m_TitleBatch, new Vector3(229.0f, 267.0f, 0.0f));
		Util.BuildQuad("name_r.png", -100.0f, m_TitleBatch, new Vector3(306.0f, 310.0f, 0.0f));
		Util.BuildQuad("name_m.png", -100.0f, m_TitleBatch, new Vector3(383.0f, 355.0f, 0.0f));
		Util.BuildQuad("name_u.png", -100.0f, m_TitleBatch, new Vector3(460.0f, 400.0f, 0.0f));
		Util.BuildQuad("name_l.png", -100.0f, m_TitleBatch, new Vector3(537.0f, 355.0f, 0.0f));
		Util.BuildQuad("name_a.png", -100.0f, m_TitleBatch, new Vector3(614.0f, 311.0f, 0.0f));
		m_Easy = Util.BuildQuad("easy.png", -100.0f, m_TitleBatch, new Vector3(229.0f, 533.0f, 0.0f));
		m_Medium = Util.BuildQuad("medium.png", -100.0f, m_TitleBatch, new Vector3(381.0f, 622.0f, 0.0f));
		m_Hard = Util.BuildQuad("hard.png", -100.0f, m_TitleBatch, new Vector3(307.0f, 755.0f, 0.0f));
		m_HowToPlay = Util.BuildQuad("howtoplay.png", -100.0f, m_TitleBatch, new Vector3(537.0f, 710.0f, 0.0f));
		m_Notes = Util.BuildQuad("title_notes.png", -100.0f, m_TitleBatch, m_NotesPosition);
		m_Pressed = Util.BuildQuad("pressed.png", -100.0f, m_TitleBatch, new Vector3(229.0f, 533.0f, 0.0f));
		// The pressed markers start scaled to zero and only appear when a difficulty is tapped.
		m_Pressed.GlobalScale = 0.0f;
		m_PressedInfo = Util.BuildQuad("pressed.png", -100.0f, m_TitleBatch, new Vector3(537.0f, 710.0f, 0.0f));
		m_PressedInfo.GlobalScale = 0.0f;
		
		// The help overlay is built here, so m_Help stays null until the graphics load.
		m_Help = new CHelp();
		m_Help.Initialise();
	}
	#endregion
	
	#region Public Functions
	/// <summary>
	/// Gets or sets the state.
	/// </summary>
	/// <value>The state.</value>
	public Game_Title._State State
	{
		get	{ return m_State; }
		set	{ m_State = value; }
	}
	
	public void Initialise()
	{
		m_TitleBatch = fenrolio.UIQuadBatcher.Instance.Add("Title", Util.UIMaterial(false));
	}
	
	public void FixedUpdate()
	{
		// LoadGraphics uses the batch from Initialise, so Initialise has to run first.
		if (m_Easy == null && Game.Instance.ActualSize > 0.0f)
		{
			LoadGraphics();
		}
		else if (m_Easy != null && m_Initialising == true)
		{
			m_Notes.Position = m_NotesPosition;
			m_NotesPosition.x -= Time.deltaTime * 1000.0f;
			
			if (m_NotesPosition.x <= 384.0f)
			{
				m_NotesPosition.x = 384.0f;
				m_Notes.Position = m_NotesPosition;
				m_Initialising = false;
			}
		}
		
		// Runs alongside the branches above; with m_Initialising already false, only this block
		// moves the notes off screen.
		if (m_StartAnim == true)
		{
			// The pressed marker fades at 3 per second, so it is gone about a third of a second
			// after the tap.
			m_SelectedAlpha -= Time.deltaTime * 3.0f;
			m_Pressed.Alpha = m_SelectedAlpha;
			
			m_Notes.Position = m_NotesPosition;
			m_NotesPosition.x -= Time.deltaTime * 1000.0f;
			
			if (m_NotesPosition.x <= -512.0f)
			{
				m_Notes.Position = m_NotesPosition;
				// The state change fires once the notes pass x -512; at 1000 pixels per second
				// from 384, that takes about 0.9 seconds.
				Game.Instance.SetState(Game._STATE.PreGameDialog);
			}
		}
	}
	
	public void Update()
	{
		if (Util.AllowedTouchCheck() == true)
		{
			// Taps are ignored during the slide-in, after a difficulty is chosen, and while the
			// help screen is open.
			if (m_StartAnim == false && m_Initialising == false && m_State == Game_Title._State.TitleScreen)
			{
				if (m_Easy.IsClickWithinArea(Game.Instance.ConvertedPos) == true)
				{
					Game.Instance.GameLevel = Game._GameLevel.Easy;
					m_StartAnim = true;
					m_Pressed.Position = m_Easy.Position;
					m_Pressed.GlobalScale = 1.0f;
					m_SelectedAlpha = 1.0f;
					CAudio.Instance.Add("audio/button", false, true, 1.0f);
				}
				else if (m_Medium.IsClickWithinArea(Game.Instance.ConvertedPos) == true)
				{
					Game.Instance.GameLevel = Game._GameLevel.Medium;
					m_StartAnim = true;
					m_Pressed.Position = m_Medium.Position;
					m_Pressed.GlobalScale = 1.0f;
					m_SelectedAlpha = 1.0f;
					CAudio.Instance.Add("audio/button", false, true, 1.0f);
				}
				else if (m_Hard.IsClickWithinArea(Game.Instance.ConvertedPos) == true)
				{
					Game.Instance.GameLevel = Game._GameLevel.Hard;
					m_StartAnim = true;
					m_Pressed.Position = m_Hard.Position;
					m_Pressed.GlobalScale = 1.0f;
					m_SelectedAlpha = 1.0f;
					CAudio.Instance.Add("audio/button", false, true, 1.0f);
				}
				else if (m_HowToPlay.IsClickWithinArea(Game.Instance.ConvertedPos) == true)
				{
					m_Help.Start();
					m_State = _State.HelpScreen;
					// Ads are hidden while help is open; the help back button shows them again.
					CAdvertising.Instance.Hide();
					CAudio.Instance.Add("audio/button", false, true, 1.0f);
				}
			}
		}
		
		// Outside the help state, BackgroundUpdate keeps fading the overlay out after the back
		// button is pressed.
		if (m_Help != null)
		{
			if (m_State == _State.HelpScreen)
			{
				m_Help.Update();
			}
			else
			{
				m_Help.BackgroundUpdate();
			}
		}
	}

	public void Destroy()
	{
		m_Help.Destroy();
		m_Help = null;
		
		fenrolio.UIQuadBatcher.Instance.Destroy(m_TitleBatch, true);
	}
	#endregion
}
