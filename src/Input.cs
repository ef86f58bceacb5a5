/*
 * Polls Unity mouse and touch input each frame and reports it to the handlers registered on their
 * events, which the controller points at its touch-slot methods. MouseInput maps the left button
 * to slot 0: it presses every frame the button is held and releases with tap count 0 when it goes
 * up. TouchInput maps each finger id below 10 to the slot with the same index. In both, an
 * exception ends polling for the frame and sets m_bError on the slot being handled; a normal pass
 * leaves touchcheck null.
 */
using UnityEngine;
using System.Collections;

public class MouseInput
{
	private CGame_Controller.PressingDelegate m_PressDelegate;
	private CGame_Controller.PressingWithDirectionDelegate m_PressWithDirectionDelegate;
	private CGame_Controller.ReleasedDelegate m_ReleasedDelegate;
	
	public event CGame_Controller.PressingDelegate pressDelegate
	{
		add { m_PressDelegate += value; }
		remove { m_PressDelegate -= value; }
	}
	public event CGame_Controller.PressingWithDirectionDelegate pressWithDirectionDelegate
	{
		add{ m_PressWithDirectionDelegate += value; }
		remove{ m_PressWithDirectionDelegate -= value; }
	}
	public event CGame_Controller.ReleasedDelegate releasedDelegate
	{
		add{ m_ReleasedDelegate += value; }
		remove{ m_ReleasedDelegate -= value; }
	}
	
	public void CheckForInput(ref CGame_Controller.CTouch touchcheck, ref ArrayList touches, bool allowswipe)
	{
		try
		{
			// Slot 0 is picked before any check, so if the press handler throws, that slot gets
			// the error flag.
			touchcheck = (touches[0] as CGame_Controller.CTouch);
			if(Input.GetMouseButton(0))
			{
				m_PressDelegate(ref touchcheck, (int)Input.mousePosition.x, (int)Input.mousePosition.y, allowswipe);
			}
			
			if(Input.GetMouseButtonUp(0))
			{
				touchcheck = (touches[0] as CGame_Controller.CTouch);
				m_ReleasedDelegate(ref touchcheck, 0);
			}
		}
		catch
		{
			if(touchcheck != null)
				touchcheck.m_bError = true;
			return;
		}		
		touchcheck = null;
	}	
	private void Update()
	{
	}
}

public class TouchInput
{
	private CGame_Controller.PressingDelegate m_PressDelegate;
	private CGame_Controller.PressingWithDirectionDelegate m_PressWithDirectionDelegate;
	private CGame_Controller.ReleasedDelegate m_ReleasedDelegate;
	
	public event CGame_Controller.PressingDelegate pressDelegate
	{
		add { m_PressDelegate += value; }
		remove { m_PressDelegate -= value; }
	}
	
	public event CGame_Controller.PressingWithDirectionDelegate pressWithDirectionDelegate
	{
		add{ m_PressWithDirectionDelegate += value; }
		remove{ m_PressWithDirectionDelegate -= value; }
	}
	
	public event CGame_Controller.ReleasedDelegate releasedDelegate
	{
		add{ m_ReleasedDelegate += value; }
		remove{ m_ReleasedDelegate -= value; }
	}
	
	public void CheckForInput(ref CGame_Controller.CTouch touchcheck, ref ArrayList touches, bool allowswipe)
	{
		try
		{
			int fingerid = -1;
			foreach(Touch touch in Input.touches)
			{
				fingerid = touch.fingerId;
				// Finger ids of 10 or more are ignored, since there are only ten slots.
				if(fingerid < 10)
				{
					touchcheck = (touches[fingerid] as CGame_Controller.CTouch);
					
					if(touch.phase == TouchPhase.Began)
					{
						// A new touch starts only on an idle or just-released slot, so a slot that
						// is still active keeps its state.
						if(touchcheck.m_State == CGame_Controller._STATE.None || touchcheck.m_State == CGame_Controller._STATE.Released)
							m_PressDelegate (ref touchcheck, (int)touch.position.x, (int)touch.position.y, allowswipe);
					}
					
					if(allowswipe)
					{
						// Stationary fingers count too, so the swipe size keeps growing while a
						// finger is held still.
						if(touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
						{
							if(touchcheck.m_State == CGame_Controller._STATE.Pressing || touchcheck.m_State == CGame_Controller._STATE.Swiping)
							{
								m_PressWithDirectionDelegate( ref touchcheck, touch.deltaPosition, (int)touch.position.x, (int)touch.position.y);
								// Swiping after the handler, as PressingWithDirection also sets it.
								touchcheck.m_State = CGame_Controller._STATE.Swiping;
							}
						}
					}
					if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
					{
						// Release is only reported for slots that were being tracked; a cancelled
						// touch is released like an ended one.
						if(touchcheck.m_State == CGame_Controller._STATE.Pressing || touchcheck.m_State == CGame_Controller._STATE.Swiping)
						{
							m_ReleasedDelegate( ref touchcheck, touch.tapCount);	
						}
					}
				}
			}
		}
		catch
		{
			touchcheck.m_bError = true;
			return;
		}		
		touchcheck = null;
	}
	private void Update()
	{
	}
}
