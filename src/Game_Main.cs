/*
 * Runs one round-based play session against a countdown, with a target value shown in ValueFont.
 * FixedUpdate drives the states: the notes panel slides in (Initialising) and the timer and timer
 * bar run down (Playing). A solved sum pauses briefly, then scores, adds time and deals a new
 * target (CompletedSum). When time runs out, the game over dialog fades in while the notes slide
 * off (Finished, then GameOver). Update handles the undo tap and, in GameOver, the tap that
 * leaves. SumCompleted is the way into CompletedSum, and Destroy submits the score and frees what
 * Initialise built.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Game_Main
{
	#region Enums
	public enum _State
	{
		Initialising = 0,
		Playing,
		Finished,
		CompletedSum,
		GameOver
	};
	#endregion
	
	#region CONSTANT vairables
	private const float START_LEVEL_TIME = 30.0f;
	/// <summary>
	/// Per-round bounds, indexed by m_Round (0 to 9), on how many grid numbers go into a target
	/// sum; the MAX values are inclusive.
	/// </summary>
	private readonly int[] MIN_EASY = new int[]{2, 2, 2, 2, 2, 3, 3, 3, 3, 3};
	private readonly int[] MAX_EASY = new int[]{2, 3, 3, 4, 4, 5, 5, 6, 6, 6};
	
	private readonly int[] MIN_MEDIUM = new int[]{2, 2, 2, 2, 2, 3, 3, 3, 4, 4};
	private readonly int[] MAX_MEDIUM = new int[]{3, 3, 3, 3, 4, 4, 5, 5, 6, 6};
	
	private readonly int[] MIN_HARD = new int[]{3, 3, 4, 4, 4, 4, 4, 4, 4, 4};
	private readonly int[] MAX_HARD = new int[]{5, 5, 5, 5, 5, 5, 6, 6, 6, 6};
	#endregion
	
	#region Private Variables
	private Game_Main._State m_State = Game_Main._State.Initialising;
	
	private fenrolio.CQuadBatch m_MainBatch = null;
	private fenrolio.CQuadBatch m_GameOverBatch = null;
	
	private UIQuadObject m_Notes = null;
	private UIQuadObject m_UndoButton = null;
	
	private Vector3 m_NotesPosition = new Vector3(1280.0f, 880.0f, 0.0f);
	private Vector3 m_TimerBarStart = new Vector3(247.0f, 100.0f, 0.0f);
	
	private float m_Timer = START_LEVEL_TIME;
	/// <summary>
	/// Pixels the timer bar moves per second of game time: a full 30 seconds moves it 459 pixels,
	/// from x 247 to -212.
	/// </summary>
	private float m_TimerDiv = 15.3f;
	
	private bool m_StartAnim = false;
	
	private int m_Score = 0;
	/// <summary>
	/// Index into the difficulty tables, capped at 9, the last entry.
	/// </summary>
	private int m_Round = 0;
	
	private float m_CompletedSumTimer = 0.0f;
	
	// Game over items
	private UIQuadObject m_Darken = null;
	private UIQuadObject m_DialogGameOver = null;
	private float m_GameOverFade = 0.0f;
	private CLargeBitmapFont m_GameOverScoreFont = null;
	
	private CCalculateSum m_Sum = null;
	private CGrid m_Grid = null;
	
	private List<int> m_Numbers = new List<int>();
	private List<CGrid._HexagonValue> m_Symbols = new List<CGrid._HexagonValue>();
	#endregion
	
	#region Public Functions
	/// <summary>
	/// Gets the state.
	/// </summary>
	/// <value>The state.</value>
	public Game_Main._State State
	{
		get { return m_State; }
	}
	
	public fenrolio.CQuadBatch QuadBatch
	{
		get { return m_MainBatch; }
	}
	
	public fenrolio.CQuadBatch GameOverBatch
	{
		get { return m_GameOverBatch; }
	}
	
	public int Round
	{
		get { return m_Round; }
	}
	
	public CCalculateSum Sum
	{
		get { return m_Sum; }
	}
	
	/// <summary>
	/// Gets the grid.
	/// </summary>
	/// <value>The grid.</value>
	public CGrid Grid
	{
		get	{ return m_Grid; }
	}
	
	/// <summary>
	/// Initialise this instance.
	/// </summary>
	public void Initialise()
	{
		m_MainBatch = fenrolio.UIQuadBatcher.Instance.Add("Main", Util.UIMaterial(false));
		m_GameOverBatch = fenrolio.UIQuadBatcher.Instance.Add("Main", Util.UIMaterial(false));
		
		m_State = _State.Initialising;
		
		m_Notes = Util.BuildQuad("maingame_notes.png", -100.0f, m_MainBatch, m_NotesPosition);
		m_UndoButton = Util.BuildQuad("back_arrow.png", -200.0f, m_MainBatch, new Vector3(702.0f, 162.0f, 0.0f));
		Util.BuildQuad("logo.png", -100.0f, m_MainBatch, new Vector3(130.0f, 39.0f, 0.0f));
		
		m_Grid = (CGrid)Util.InitialiseClass(new CGrid());
		
		m_Sum = (CCalculateSum)Util.InitialiseClass(new CCalculateSum());
		
		m_Grid.StartGrid();
		
		CalculateSum();
		
		m_Darken = Util.BuildQuad("darken.png", -350.0f, m_GameOverBatch, new Vector3(384.0f, 512.0f, 0.0f));
		m_Darken.Size = new Vector2(2048.0f, 2048.0f);
		m_Darken.Alpha = m_GameOverFade;
		
		m_DialogGameOver = Util.BuildQuad("dialog_gameover.png", -351.0f, m_GameOverBatch, new Vector3(384.0f, 512.0f, 0.0f));
		m_DialogGameOver.Alpha = m_GameOverFade;
		
		m_GameOverScoreFont = new CLargeBitmapFont();
		m_GameOverScoreFont.Reference(CFontManager.Instance.Find("96AgencyFB"), false);
		m_GameOverScoreFont.SetColour(1.0f, 1.0f, 1.0f, m_GameOverFade);
		m_GameOverScoreFont.SetDetails("SCORE: 00000000", new Vector2(384.0f, 516.0f), 0.4f, 1.0f, CLargeBitmapFont._Alignment.CENTER, -352.0f);
	}
	
	/// <summary>
	/// Calculates the sum.
	/// </summary>
	private void CalculateSum()
	{
		// Retries until the generated answer lies between 1 and 4999, so the loop repeats until a
		// random draw gives such a value.
		bool valid = false;
		do
		{
			valid = false;
			
			m_Numbers.Clear();
			m_Symbols.Clear();
			
			List<int> numbers = m_Grid.GetValues();
			numbers = Util.ShuffleList<int>(numbers, 10);
			
			// Stays 2 if the level matches none of the three difficulties.
			int range = 2;
			if (Game.Instance.GameLevel == Game._GameLevel.Easy)
			{
				// Random.Range with ints excludes its upper bound, hence the +1. For example, Easy
				// round 3 draws Range(2, 5), which gives 2, 3 or 4 numbers.
				range = UnityEngine.Random.Range(MIN_EASY[m_Round], MAX_EASY[m_Round] + 1);
			}
			else if (Game.Instance.GameLevel == Game._GameLevel.Medium)
			{
				range = UnityEngine.Random.Range(MIN_MEDIUM[m_Round], MAX_MEDIUM[m_Round] + 1);
			}
			else if (Game.Instance.GameLevel == Game._GameLevel.Hard)
			{
				range = UnityEngine.Random.Range(MIN_HARD[m_Round], MAX_HARD[m_Round] + 1);
			}
			
			// Keeps the first range shuffled values. The grid must supply at least range values,
			// or RemoveRange throws.
			numbers.RemoveRange(range, numbers.Count - range);
			
			// All grid symbols are passed on in shuffled order; only the numbers are trimmed.
			List<CGrid._HexagonValue> symbols = m_Grid.GetSymbols();
			symbols = Util.ShuffleList<CGrid._HexagonValue>(symbols, 10);
			
			for (int i = 0; i < numbers.Count; ++i)
			{
				m_Numbers.Add(numbers[i]);
			}
			
			for (int i = 0; i < symbols.Count; ++i)
			{
				m_Symbols.Add(symbols[i]);
			}
			
			m_Sum.CalculateSum(m_Numbers, m_Symbols);
			
			if (m_Sum.Answer > 0 && m_Sum.Answer < 5000)
			{
				valid = true;
			}
		} while (valid == false);
		
		Game.Instance.ValueFont.Text(m_Sum.Answer.ToString(), true);
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	public void Update()
	{
		Util.UpdateClass(m_Grid);
		
		// Before GameOver the only tap handled is undo; after it, any press moves the game to its
		// GameOver state.
		if (m_State != Game_Main._State.GameOver)
		{
			if (Util.AllowedTouchCheck() == true)
			{
				if (CGame_Controller.Instance.Touch.m_PrevState == CGame_Controller._STATE.Pressing)
				{
					if (m_UndoButton.IsClickWithinArea(Game.Instance.ConvertedPos) == true)
					{
						m_Grid.RemoveItemFromFormula();
					}
				}
			}
		}
		else
		{
			if (Util.AllowedTouchCheck() == true)
			{
				if (CGame_Controller.Instance.Touch.m_PrevState == CGame_Controller._STATE.Pressing)
				{
					Game.Instance.SetState(Game._STATE.GameOver);
				}
			}
		}
	}
	
	/// <summary>
	/// Fixed update of this instance.
	/// </summary>
	public void FixedUpdate()
	{
		// Inside FixedUpdate, Unity's Time.deltaTime returns the fixed step, so these rates are
		// per second.
		if (m_State == _State.Initialising)
		{
			// The position is set before the move, so the quad trails the stored position by one
			// step until it snaps to 384.
			m_Notes.Position = m_NotesPosition;
			m_NotesPosition.x -= Time.deltaTime * 1000.0f;
			
			if (m_NotesPosition.x <= 384.0f)
			{
				m_NotesPosition.x = 384.0f;
				m_Notes.Position = m_NotesPosition;
				// Play begins only once the notes panel arrives, about 0.9 seconds at 1000 pixels
				// per second from x 1280.
				m_State = _State.Playing;
			}
		}
		else if (m_State == _State.Playing)
		{
			m_TimerBarStart.x -= Time.deltaTime * m_TimerDiv;
			Game.Instance.TimerBar.Position = m_TimerBarStart;
			
			m_Timer -= Time.deltaTime;
			if (m_Timer <= 0.0f)
			{
				m_State = _State.Finished;
			}
		}
		else if (m_State == Game_Main._State.Finished)
		{
			m_GameOverFade += Time.deltaTime * 2.0f;
			// The dialog, darken layer and score text fade in together at 2 per second, up to 0.9.
			m_GameOverFade = Mathf.Clamp(m_GameOverFade, 0.0f, 0.9f);
			m_Darken.Alpha = m_GameOverFade;
			m_DialogGameOver.Alpha = m_GameOverFade;
			
			// The score is zero-padded to eight digits, so 1234 becomes SCORE: 00001234.
			m_GameOverScoreFont.Text("SCORE: " + m_Score.ToString("00000000"), true);
			m_GameOverScoreFont.Alpha = m_GameOverFade;
			m_GameOverScoreFont.ForceUpdate(true);
			
			m_Notes.Position = m_NotesPosition;
			m_NotesPosition.x -= Time.deltaTime * 1000.0f;
			
			// The notes slide on from where play left them. GameOver is reached once they pass x
			// -512, which enables the leave tap in Update.
			if (m_NotesPosition.x <= -512.0f)
			{
				m_Notes.Position = m_NotesPosition;
				m_State = _State.GameOver;
			}
		}
		else if (m_State == _State.CompletedSum)
		{
			// Counts down the 0.1 second pause that SumCompleted sets before scoring.
			m_CompletedSumTimer -= Time.deltaTime;
			if (m_CompletedSumTimer <= 0.0f)
			{
				m_Grid.CalculateScore(ref m_Score);
				
				// Each solved sum adds 2.5 seconds, capped at START_LEVEL_TIME. It also moves the
				// bar right by 2.5 * 15.3 = 38.25 pixels, capped at its starting x of 247.
				float gain = 2.5f;
				m_Timer += gain;
				m_Timer = Mathf.Clamp(m_Timer, 0.0f, START_LEVEL_TIME);
				
				m_TimerBarStart.x += gain * m_TimerDiv;
				m_TimerBarStart.x = Mathf.Clamp(m_TimerBarStart.x, -512.0f, 247.0f);
				
				// Setup next round
				m_Grid.Reset();
				// CalculateSum runs before m_Round advances, so the new target uses the finished
				// round's bounds. Round 0's bounds serve both the opening sum and the sum after
				// the first solve.
				CalculateSum();
				m_State = _State.Playing;
				
				// advance round
				++m_Round;
				if (m_Round >= 9)
				{
					m_Round = 9;
				}
			}
		}
		
		Util.FixedUpdateClass(m_Grid);
	}
	
	/// <summary>
	/// Entering CompletedSum halts the Playing countdown until the pause ends and the next sum is
	/// dealt.
	/// </summary>
	public void SumCompleted()
	{
		CAudio.Instance.Add("audio/correct", false, true, 1.0f);
		m_CompletedSumTimer = 0.1f;
		m_State = _State.CompletedSum;
	}
	
	/// <summary>
	/// Destroy this instance.
	/// </summary>
	public void Destroy()
	{
		// When the external API is loaded, the final score is submitted under a key chosen by
		// difficulty.
		if (KongregateAPI.APILoaded() == true)
		{
			if (Game.Instance.GameLevel == Game._GameLevel.Easy)
			{
				KongregateAPI.SubmitData("SCORE", m_Score);
			}
			else if (Game.Instance.GameLevel == Game._GameLevel.Medium)
			{
				KongregateAPI.SubmitData("MEDIUM_SCORE", m_Score);
			}
			else if (Game.Instance.GameLevel == Game._GameLevel.Hard)
			{
				KongregateAPI.SubmitData("HARD_SCORE", m_Score);
			}
		}
		
		// Resets the shared fonts so the next session starts from blank values.
		Game.Instance.FormulaFont.Text(" ", true);
		Game.Instance.ValueFont.Text("0000", true);
		Game.Instance.ScoreFont.Text("00000000", true);
		
		Util.DestroyClass(m_Grid);
		Util.DestroyClass(m_Sum);
		Util.Destroy(ref m_GameOverScoreFont); 
		
		fenrolio.UIQuadBatcher.Instance.Destroy(m_MainBatch, true);
		fenrolio.UIQuadBatcher.Instance.Destroy(m_GameOverBatch, true);
	}
	#endregion
}
