/*
 * Shows a three-page help overlay over a darkened background, with one button per page and a back
 * button. Initialise builds the quads and their named batches once, and Start fades the overlay in
 * and shows the batches. Update then fades in, slides the pages along a two-key curve when a page
 * button is tapped, and handles the back tap, which sets the title screen state. While another
 * screen is active, BackgroundUpdate fades the darken layer and the pages out, and Destroy frees
 * the named batches.
 */
using UnityEngine;
using System.Collections.Generic;

public class CHelp
{
	private List<UIQuadObject> m_Pages = new List<UIQuadObject>();
	private List<UIQuadObject> m_PageButtons = new List<UIQuadObject>();
	private UIQuadObject m_Darken;
	private UIQuadObject m_Back;
	
	/// <summary>
	/// X of the first page button; Initialise replaces it so the row of buttons is centred on x
	/// 384.
	/// </summary>
	private float m_PageButtonOffset = Screen.width;
	private float m_ButtonSpacing = 70.0f;
	
	private List<CBounce> m_PageButtonBounce = new List<CBounce>();
	
	/// <summary>
	/// Horizontal scroll in pixels, read from m_MoveCurve. Page i sits at 384 + i*768 minus this,
	/// so an offset of i*768 centres page i.
	/// </summary>
	private float m_PageMovementOffset = 0.0f;
	private AnimationCurve m_MoveCurve = new AnimationCurve();
	private readonly float MAX_SLIDE_TIME = 1.0f;
	/// <summary>
	/// Index of the page the curve last slid to; BuildAnimation compares each tap against it.
	/// </summary>
	private int m_PageViewing = 0;
	/// <summary>
	/// Seconds left in the current slide. It counts down from MAX_SLIDE_TIME to zero, and page taps
	/// are ignored while it is above zero.
	/// </summary>
	private float m_MovementTimer = 0.0f;
	private float m_AlphaFade = 0.0f;
	
	private CBounce m_BackBounce = null;
	fenrolio.CQuadBatch m_QuadBatch = null;
	
	public CHelp()
	{
	}
	
	public void Initialise()
	{
		m_Darken = Util.BuildQuad("darken.png", -220.0f,  m_QuadBatch, new Vector3(384.0f, 512.0f, 0.0f));
		m_Darken.Size = new Vector2(2048.0f, 2048.0f);
		m_Darken.Alpha = 0.9f;
		fenrolio.UIQuadBatcher.Instance.AddToNewBatch("Help_Darken", m_Darken);
		
		m_Pages.Add(Util.BuildQuad("Help/Page1", Util.UIMaterial(true), (Texture2D)Resources.Load("textures/help/page1"), -300.0f));
		m_Pages.Add(Util.BuildQuad("Help/Page2", Util.UIMaterial(true), (Texture2D)Resources.Load("textures/help/page2"), -300.0f));
		m_Pages.Add(Util.BuildQuad("Help/Page3", Util.UIMaterial(true), (Texture2D)Resources.Load("textures/help/page3"), -300.0f));
		fenrolio.UIQuadBatcher.Instance.AddToNewBatch("HelpPage_1", m_Pages[0]);
		fenrolio.UIQuadBatcher.Instance.AddToNewBatch("HelpPage_2", m_Pages[1]);
		fenrolio.UIQuadBatcher.Instance.AddToNewBatch("HelpPage_3", m_Pages[2]);
		
		// With three pages and 70 spacing: 384 - (2*70)/2 = 314, so the buttons land at 314, 384
		// and 454.
		m_PageButtonOffset = (384.0f) - ((m_Pages.Count - 1) * m_ButtonSpacing) / 2.0f;
		
		m_Back = Util.BuildQuad("backtotitle.png", -225.0f, m_QuadBatch, new Vector3(90.0f, 970.0f, 0.0f));
		fenrolio.UIQuadBatcher.Instance.AddToNewBatch("HelpPage_buttons", m_Back);
		
		for (int i = 0; i < m_Pages.Count; ++i)
		{
			m_PageButtons.Add(Util.BuildQuad("Help/Page_button", Util.UIMaterial(false), "help_pagebuttons.png", -225.0f,  m_QuadBatch));
			m_PageButtons[i].Position = new Vector3(m_PageButtonOffset + (i * m_ButtonSpacing), 970.0f);
			fenrolio.UIQuadBatcher.Instance.AddToBatch("HelpPage_buttons", m_PageButtons[i]);
			
			CBounce bouncer = new CBounce();
			bouncer.Initialise(m_PageButtons[i], 10.0f, 0.8f, 0.5f, 0.0f, CBounce._ScaleType._EqualAxis);
			m_PageButtonBounce.Add(bouncer);
			
			// Pages start 768 apart, the same step the slide curve uses per page.
			m_Pages[i].Position = new Vector3(384.0f + (i * 768.0f), 470.0f);
			m_Pages[i].GlobalScale = 1.9f;
		}
		
		// All help batches start hidden until Start calls Show(true).
		fenrolio.UIQuadBatcher.Instance.Get("HelpPage_1").Show(false);
		fenrolio.UIQuadBatcher.Instance.Get("HelpPage_2").Show(false);
		fenrolio.UIQuadBatcher.Instance.Get("HelpPage_3").Show(false);
		fenrolio.UIQuadBatcher.Instance.Get("HelpPage_buttons").Show(false);
		
		m_BackBounce = new CBounce();
		m_BackBounce.Initialise(ref m_Back, 8.0f, 0.4f, 0.2f, 0.1f, CBounce._ScaleType._EqualAxis);
		m_BackBounce.AutoStart(false);
	}
	
	public void Start()
	{
		m_AlphaFade = 0.0f;
		m_BackBounce.Reset(0.2f);
		Show(true);
	}
	
	public void BackgroundUpdate()
	{
		// Fades out at 2 per second, the mirror of the fade-in in Update, clamped to the same 0 to
		// 0.95 range.
		m_AlphaFade -= Time.deltaTime * 2.0f;
		m_AlphaFade = Mathf.Clamp(m_AlphaFade, 0.0f, 0.95f);
		m_Darken.Alpha = m_AlphaFade;
		
		for (int i = 0; i < m_Pages.Count; ++i)
		{
			m_Pages[i].Alpha = m_AlphaFade;
		}
	}
	
	public void Update()
	{
		m_BackBounce.Update();
		
		// Fades in at 2 per second: from 0 it reaches the 0.95 cap after about 0.475 seconds.
		m_AlphaFade += Time.deltaTime * 2.0f;
		m_AlphaFade = Mathf.Clamp(m_AlphaFade, 0.0f, 0.95f);
		m_Darken.Alpha = m_AlphaFade;
		
		m_MovementTimer -= Time.deltaTime;
		if (m_MovementTimer <= 0.0f)
		{
			m_MovementTimer = 0.0f;
		}
		
		// The timer counts down, so MAX_SLIDE_TIME minus the timer runs the curve forward from 0
		// to 1. Once the timer is zero, the curve is held at its last key, which is the target
		// page's offset.
		m_PageMovementOffset = m_MoveCurve.Evaluate(MAX_SLIDE_TIME - m_MovementTimer);
		
		for (int i = 0; i < m_Pages.Count; ++i)
		{
			m_Pages[i].Position = new Vector3((384.0f + (i * 768.0f)) - m_PageMovementOffset, 470.0f);
			m_Pages[i].Dirty = true;
			m_Pages[i].Alpha = m_AlphaFade;
			
			m_PageButtonBounce[i].Update();
		}
		
		if (CGame_Controller.Instance != null)
		{
			if (CGame_Controller.Instance.Touch != null)
			{
				if (CGame_Controller.Instance.Touch.m_PrevState == CGame_Controller._STATE.Pressing)
				{
					for (int i = 0; i < m_PageButtons.Count; ++i)
					{
						if (m_PageButtons[i].IsClickWithinArea(Game.Instance.ConvertedPos) == true)
						{
							// A page tap during a slide is dropped, so the curve is not rebuilt
							// mid-move.
							if (m_MovementTimer <= 0.0f)
							{
								CAudio.Instance.Add("audio/button", false, true, 1.0f);
								BuildAnimation(i);
								break;
							}
						}
						else if (m_Back.IsClickWithinArea(Game.Instance.ConvertedPos) == true)
						{
							CAudio.Instance.Add("audio/button", false, true, 1.0f);
							Game.Instance.Title.State = Game_Title._State.TitleScreen;
							Show(false);
							CAdvertising.Instance.Show();
							break;
						}
					}
				}
			}
		}
	}
	
	private void BuildAnimation(int _id)
	{
		// The tapped button bounces even when it is already the current page; only the slide is
		// skipped.
		m_PageButtonBounce[_id].Reset(0.0f);
		
		if (_id == m_PageViewing)
		{
			return;
		}
		
		// Removes index 0 once per key, counted before the loop starts, which empties the curve so
		// the new slide has exactly two keys.
		for (int i = m_MoveCurve.keys.Length, j = 0; j < i; ++j)
		{
			m_MoveCurve.RemoveKey(0);
		}
		
		m_MovementTimer = MAX_SLIDE_TIME;
		// Example: going from page 0 to page 2, the curve runs from 0 to 1536 over one second, so
		// page 2's x moves from 1920 to 384.
		m_MoveCurve.AddKey(new Keyframe(0.0f, m_PageViewing * 768.0f));
		m_MoveCurve.AddKey(new Keyframe(m_MovementTimer, _id * 768.0f));
		m_PageViewing = _id;
	}
	
	public void FixedUpdate()
	{
		
	}
	
	public void Show(bool _value)
	{
		if (_value == true)
		{
			fenrolio.UIQuadBatcher.Instance.Get("HelpPage_1").Show(true);
			fenrolio.UIQuadBatcher.Instance.Get("HelpPage_2").Show(true);
			fenrolio.UIQuadBatcher.Instance.Get("HelpPage_3").Show(true);
			fenrolio.UIQuadBatcher.Instance.Get("HelpPage_buttons").Show(true);
		}
		else
		{
			// Only the buttons are hidden here; the pages and the darken layer fade out through
			// BackgroundUpdate.
			fenrolio.UIQuadBatcher.Instance.Get("HelpPage_buttons").Show(false);
		}
		
		for (int i = 0; i < m_Pages.Count; ++i)
		{
			// The pages and the darken layer take the current fade value, so they do not jump to a
			// stale alpha.
			m_Pages[i].Alpha = m_AlphaFade;
		}
		m_Darken.Alpha = m_AlphaFade;
	}
	
	public void Destroy()
	{
		fenrolio.UIQuadBatcher.Instance.Destroy("Help_Darken", true);
		fenrolio.UIQuadBatcher.Instance.Destroy("HelpPage_1", true);
		fenrolio.UIQuadBatcher.Instance.Destroy("HelpPage_2", true);
		fenrolio.UIQuadBatcher.Instance.Destroy("HelpPage_3", true);
		fenrolio.UIQuadBatcher.Instance.Destroy("HelpPage_buttons", true);
	}
}
