/*
 * Keeps ten touch slots as a scene singleton and lets the input pollers write into them through
 * the Pressing, PressingWithDirection and Released handlers. Update first clears the error flags
 * and polls input, then counts the slots that are pressing or swiping. It then saves each slot's
 * old state, moves Released to None and Pressing to Swiping, and caches the first active slot in
 * Touch. Because of that order, code running after Update sees a release only as m_PrevState
 * Released with m_State None.
 */
using UnityEngine;
using System;
using System.Collections;

public class CGame_Controller : MonoBehaviour
{
	public enum _STATE { Pressing, Released, Started, Swiping, None }
	
	#region Touch Object
	public class CTouch
	{
		public int m_iID;
		
		/// <summary>
		/// x and y hold the last reported screen position; width is the swipe size, which Pressing
		/// resets to 80 and PressingWithDirection grows.
		/// </summary>
		public Rect m_vPosition = new Rect(0,0,0,0);
		public Rect m_vOffsetPosition = new Rect(0,0,0,0);
		public Rect m_vSwipePosition = new Rect(0,0,0,0);
		
		public _STATE m_State = _STATE.None;
		public _STATE m_PrevState = _STATE.None;
		
		public float m_fLife;
		/// <summary>
		/// Set by the input pollers when polling throws, and cleared for every slot at the start of
		/// each Update.
		/// </summary>
		public bool  m_bError;
		
		public float m_fHeldFor = new float();
		public Vector2 m_vDirection = new Vector2(0,0);
		
		public int m_iTapCount = new int();
		
		public CTouch()
		{
		}
		
		/// <summary>
		/// Sets both states to None, so the slot looks idle both now and in the previous frame.
		/// </summary>
		public void Clear()
		{
			m_State = _STATE.None;
			m_PrevState = m_State;
			
		}
		
		public void Position(ref Vector2 _position)
		{
			_position.x = m_vPosition.x;
			_position.y = m_vPosition.y;
		}
	}
	#endregion
	
	#region Singleton
	private static CGame_Controller m_Instance = null;
	
	public static CGame_Controller Instance { get { return m_Instance; } }
	#endregion
	
	private int m_iTouchCount;
	
	public int TouchCount { get { return m_iTouchCount; } }
	
	private bool m_AllowSwipe = true;
	
	public bool AllowSwipe { get { return m_AllowSwipe; } set{ m_AllowSwipe = value; } }
	
	private ArrayList m_BaseTouch = new ArrayList();
	
	private MouseInput m_pMouseInput;
	private TouchInput m_pTouchInput;
	
	private CTouch m_Touch;
	public CTouch Touch { get { return m_Touch; } set{ m_Touch = value; } }
#region TOUCHINPUT
	public delegate void PressingDelegate(ref CTouch touch, int x, int y, bool allowswipe);
	public delegate void PressingWithDirectionDelegate(ref CTouch touch, Vector2 direction, int x, int y);
	public delegate void ReleasedDelegate(ref CTouch touch, int tapcount);
	
	public void Pressing(ref CTouch touch, int x, int y, bool allowswipe)
	{
		// A press on a slot that is already pressing or swiping counts as a continued swipe, so a
		// mouse button held over several frames stays Swiping.
		if(touch.m_State == _STATE.Pressing || touch.m_State == _STATE.Swiping)
			touch.m_State = _STATE.Swiping;
		else
			touch.m_State = _STATE.Pressing;
		touch.m_fHeldFor = 0;
		
		touch.m_vPosition.width = 80;
		
		touch.m_vPosition.x = x;
		touch.m_vPosition.y = y;
	}
	
	public void PressingWithDirection(ref CTouch touch, Vector2 direction, int x, int y)
	{
		touch.m_State = _STATE.Swiping;
		
		// Grows by 225 per second and is capped at 200 below; starting from 80, it reaches the cap
		// after about 0.53 s.
		touch.m_vPosition.width+=Time.deltaTime*225;		
		
		touch.m_fHeldFor += Time.deltaTime;
		
		touch.m_vDirection = direction;
		touch.m_vPosition.x = x;
		touch.m_vPosition.y = y;
		
		if(touch.m_vPosition.width >=200)
			touch.m_vPosition.width = 200;
	}
	
	public void Released(ref CTouch touch, int tapcount)
	{
		touch.m_State = _STATE.Released;
		touch.m_fHeldFor = 0;		
		// Mouse releases always pass 0 here; touch releases pass the platform's tap count.
		touch.m_iTapCount = tapcount;
	}
#endregion
	
	void Start()
	{
		// Register the singleton instance.
		m_Instance = this;
		
		// Exactly ten slots, indexed by id; Update and TouchInput index them 0 to 9, matching
		// finger ids below 10.
		for(int j = 0; j < 10;j++)
		{
			CTouch touch = new CTouch();
			touch.m_iID = j;
			touch.m_vPosition.Set(0,0,80,80);
			touch.m_vOffsetPosition.Set(0,0,80,80);
			m_BaseTouch.Add(touch);
		}
		
		// Only the mouse poller is created here, so m_pTouchInput stays null and its polling in
		// Update is skipped.
		MouseInput();
	}
	
	
	void TouchInput ()
	{
		m_pTouchInput = new TouchInput ();
		
		if(m_pTouchInput != null)
		{
			m_pTouchInput.pressDelegate += new PressingDelegate(Pressing);
			
			m_pTouchInput.pressWithDirectionDelegate += new PressingWithDirectionDelegate( PressingWithDirection );
			
			m_pTouchInput.releasedDelegate += new ReleasedDelegate( Released );
		}
	}
	
	void MouseInput ()
	{
		m_pMouseInput = new MouseInput ();
		
		if(m_pMouseInput != null)
		{
			m_pMouseInput.pressDelegate += new PressingDelegate(Pressing);
			
			m_pMouseInput.pressWithDirectionDelegate += new PressingWithDirectionDelegate( PressingWithDirection );
			
			m_pMouseInput.releasedDelegate += new ReleasedDelegate( Released );
		}
		
	}
	
	private void Update()
	{
		CTouch touchcheck = null;
		
		// Reset all touch errors here first - 8/11/12 //
		//-------------------------------------------------//
		for(int i = 0; i < 10;i++)
		{
			if(m_BaseTouch != null && m_BaseTouch[i] != null)
				(m_BaseTouch[i] as CTouch).m_bError = false;
		}
		//-------------------------------------------------//
		
		if(m_pMouseInput != null)
			m_pMouseInput.CheckForInput(ref touchcheck, ref m_BaseTouch, AllowSwipe);
		
		if(m_pTouchInput != null)
			m_pTouchInput.CheckForInput(ref touchcheck, ref m_BaseTouch, AllowSwipe);		
		
		// Update touch count here!
		m_iTouchCount = HowManyTouches();
		
		foreach(CTouch touch in m_BaseTouch)
		{
			touch.m_PrevState = touch.m_State;
			
			if(touch.m_State == _STATE.Pressing || touch.m_State == _STATE.Swiping)
			{
				if(m_iTouchCount == 0)
					touch.m_State = _STATE.None;
			}
			
			// A Released state lasts only until the end of the Update that set it, and Pressing
			// becomes Swiping one frame after it starts.
			if(touch.m_State == _STATE.Released)
				touch.m_State = _STATE.None;
			else if (touch.m_State == _STATE.Pressing)
				touch.m_State = _STATE.Swiping;
		}	
		m_Touch = GetFirstTouch();
	}
	
	/// <summary>
	/// _id selects one of the ten slots, so it must be 0 to 9, or the ArrayList indexer throws.
	/// </summary>
	public void GetPosition(int _id, ref Vector2 _position)
	{
		_position.x = (m_BaseTouch[_id] as CTouch).m_vPosition.x;
		_position.y = (m_BaseTouch[_id] as CTouch).m_vPosition.y;			
	}

	public CTouch TouchData(int _id)
	{
		return (m_BaseTouch[_id] as CTouch);			
	}
	
	public void ClearTouch(CTouch touch)
	{
		// The next Update turns Released into None, so this ends the touch within one frame.
		touch.m_State = _STATE.Released;
	}
	
	// Returns first touch that is pressing!
	public CTouch GetFirstTouch()
	{
		foreach(CTouch touch in m_BaseTouch)
		{
			if(touch.m_State == _STATE.Pressing || touch.m_State == _STATE.Swiping)
				return touch;
		}
		return null;
	}
	
	// return total count of touches that are pressing and swiping!
	public int HowManyTouches()
	{
		int count = new int();
		foreach(CTouch touch in m_BaseTouch)
		{
			if(touch.m_State == _STATE.Pressing || touch.m_State == _STATE.Swiping)
			{
				count++;
			}
		}
		return count;
	}
	
	public bool HaveWeAnyTouches()
	{
		foreach(CTouch touch in m_BaseTouch)
		{
			if(touch.m_State == _STATE.Pressing || touch.m_State == _STATE.Swiping)
			{
				return true;
			}
		}
		return false;
	}
	
	void OnGUI ()
	{
		if(Event.current.type == EventType.Repaint)
		{
		}
	}
}
