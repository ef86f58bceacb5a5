/*
 * Animates a UIQuadObject with a damped bounce, and declares an empty virtual base with
 * Initialise, Update, FixedUpdate and Destroy hooks. A CBounce needs a graphic from Initialise
 * before its Update runs each frame. Update first counts down the start pause. It then advances an
 * angle by speed times frame time and sets the graphic's GlobalScale to 1 plus the sine of that
 * angle times the current amplitude. Reset restarts the same bounce with a new pause.
 */
using UnityEngine;

public class CBounce
{
	public enum _ScaleType { _EqualAxis, _OppositeAxis }
	private _ScaleType m_ScaleType;
	private float m_Damping = 1;
	private float m_Speed = 10;
	private float m_Angle;
	private float m_StartScale;
	private float m_PauseAtStart;
	private bool  m_HideWhenFinished;
	private float m_StartDefaultScale;
	
	private UIQuadObject m_Graphic;
	private Vector2 m_ButtonScale = Vector2.zero;
	
	private bool m_Finished;
	
	public CBounce()
	{
	}
		
	public float PauseAtStart{ get{ return m_PauseAtStart; }set{ m_PauseAtStart = value; } }
	public UIQuadObject Graphic{ get{ return m_Graphic; } set{ m_Graphic = value; } }
	public bool Finished { get { return m_Finished; } }
		
	public void AutoStart(bool _value)
	{
		// Passing false marks the bounce finished, so Update leaves the graphic alone until
		// Initialise or Reset runs.
		m_Finished = !_value;
	}
	
	public void Initialise(UIQuadObject _graphic, float _speed, float _startscale, float _damping, float _pauseatstart, _ScaleType _scaletype)
	{
		m_Speed = _speed;
		
		m_Finished = false;
		m_Angle = 0;
		m_ButtonScale = Vector2.zero;
		m_StartScale = _startscale;
		m_StartDefaultScale = m_StartScale;
		m_ScaleType = _scaletype;
		
		m_Damping = _damping;
		
		
		m_PauseAtStart = _pauseatstart;
		
		m_Graphic = _graphic;
	}
	/// <summary>
	/// Does the same as the other overload; the ref argument is only read here and is never written
	/// back.
	/// </summary>
	public void Initialise(ref UIQuadObject _graphic, float _speed, float _startscale, float _damping, float _pauseatstart, _ScaleType _scaletype)
	{
		m_Speed = _speed;
		
		m_Finished = false;
		m_Angle = 0;
		m_ButtonScale = Vector2.zero;
		m_StartScale = _startscale;
		m_StartDefaultScale = m_StartScale;
		m_ScaleType = _scaletype;
		
		m_Damping = _damping;
		m_PauseAtStart = _pauseatstart;
		
		m_Graphic = _graphic;
	}
	
	public void Reset(float _pause)
	{
		m_PauseAtStart = _pause;
		
		m_Finished = false;
		m_Angle = 0;
		m_ButtonScale = Vector2.zero;
		// Restores the amplitude given to Initialise, since Update shrinks m_StartScale toward
		// zero.
		m_StartScale = m_StartDefaultScale;
		
	}
	
	public void Update()
	{
		if(m_HideWhenFinished && m_Finished)
		{
			m_Graphic.GlobalScale = 0;
		}
		
		if(!m_Finished)
		{
			m_PauseAtStart-=Time.deltaTime;
			// The frame on which the pause runs out already animates, and the pause is clamped so
			// it does not go negative.
			if(m_PauseAtStart <= 0)
			{
				m_PauseAtStart = 0;
				m_Angle+= Time.deltaTime*m_Speed;
				m_ButtonScale.x = Mathf.Sin(m_Angle)*m_StartScale;
				m_Graphic.GlobalScale = 1+m_ButtonScale.x;
				
				// Only damping below 1 shrinks the amplitude; with 1 or more the sine keeps its
				// size and Finished never becomes true. With a start scale of 0.2 and damping of
				// 0.5, the amplitude reaches zero after 0.4 s.
				if(m_Damping < 1)
				{
					m_StartScale-=Time.deltaTime*m_Damping;
					if(m_StartScale <= 0)
					{
						m_Graphic.GlobalScale = 1;
						m_StartScale = 0;
						m_Finished = true;
					}
				}
			}
		}	
	}
}

public class CBaseClass
{
	public virtual void Initialise(){}

	public virtual void Update(){}

	public virtual void FixedUpdate(){}
	
	public virtual void Destroy(){}
}
