/*
 * A clickable board tile holding either a number or an operator, drawn as a yellow hexagon with a
 * blue overlay that fades in when selected, plus a text label. Its Update checks for a press and
 * asks the grid which kind is expected next. On a match it flips that expectation and adds itself
 * to the formula. Initialise must run after Position is set and before a value or symbol is set,
 * since those write to its label.
 */
using UnityEngine;
using fenrolio;

public class CHexagon
{

	private CGrid._HexagonValue m_Symbol = CGrid._HexagonValue.None;
	
	private UIQuadObject m_Shadow 		= null;
	private UIQuadObject m_Hexagon 		= null;
	private UIQuadObject m_HexagonYellow = null;
	private CLargeBitmapFont m_Text		= null;
	
	/// <summary>
	/// -1 means no number; anything above -1 counts as a number.
	/// </summary>
	private int m_Value					= -1;
	private bool m_Selected				= false;
	/// <summary>
	/// False marks a tile StartGrid may still fill.
	/// </summary>
	private bool m_Visible				= false;
	
	private _HexagonState m_State		= _HexagonState.None;
	private Vector3 m_Position			= Vector3.zero;
	
	private float m_FadeAlpha			= 0.0f;
	
	public CHexagon ()
	{
	}
	
	public UIQuadObject Shadow
	{
		get{return m_Shadow;}
		set{m_Shadow = value;}
	}
	
	public UIQuadObject Hexagon
	{
		get{return m_Hexagon;}
		set{m_Hexagon = value;}
	}
	
	public UIQuadObject HexagonYellow
	{
		get{return m_HexagonYellow;}
		set{m_HexagonYellow = value;}
	}
	
	public CGrid._HexagonValue Symbol
	{
		get{return m_Symbol;}
		set{m_Symbol = value;}
	}
	
	public CLargeBitmapFont Text
	{
		get{return m_Text;}
	}
	
	public int Value
	{
		get{return m_Value;}
		set{m_Value = value;}
	}
	
	public bool Selected
	{
		get{return m_Selected;}
		set{m_Selected = value;}
	}
	
	public bool Visible
	{
		get{return m_Visible;}
		set{m_Visible = value;}
	}
	
	public Vector3 Position
	{
		get{return m_Position;}
		set{m_Position = value;}
	}
	
	public void SetState(_HexagonState _state)
	{
		m_State = _state;
	}
	
	public void Initialise(CQuadBatch _batch)
	{
		m_Shadow = Util.BuildQuad("hexagon_shadow.png",-50,_batch,m_Position);
		m_Shadow.GlobalScale = 0.0f;
		
		m_HexagonYellow = Util.BuildQuad("hexagon_yellow.png",-52,_batch,m_Position);
		m_HexagonYellow.GlobalScale = 1.0f;
		
		m_Hexagon = Util.BuildQuad("hexagon_blue.png",-55,_batch,m_Position);
		m_Hexagon.Alpha = 0.0f;
		m_Hexagon.GlobalScale = 1.0f;
		
		m_Text = new CLargeBitmapFont();
		m_Text.Reference(CFontManager.Instance.Find("96AgencyFB"),false);
		m_Text.SetColour(1,1,1,1);
		m_Text.SetDetails("00",m_Position,0.5f,1.0f, CLargeBitmapFont._Alignment.CENTER,-200);
		// The label stays hidden until a value or symbol is set visible.
		m_Text.Hide();
		
		m_Selected = false;
		m_Visible = false;
		m_Value = -1;
	}
	
	public void SetValue(int _value, bool _visible)
	{
		m_Visible = _visible;
		
		// Passing false does not hide a label already shown.
		m_Text.Text(_value.ToString(), true);

		m_Value = _value;
		if(m_Visible)
		{
			m_Text.Show();
		}

	}

	public void SetSymbol(CGrid._HexagonValue _value, bool _visible)
	{
		m_Visible = _visible;
		// A None symbol leaves the label text unchanged.
		if(_value == CGrid._HexagonValue.Addition)
		{
			m_Text.Text("+", true);
		}
		else if(_value == CGrid._HexagonValue.Subtraction)
		{
			m_Text.Text("-", true);
		}
		else if(_value == CGrid._HexagonValue.Multiplication)
		{
			m_Text.Text("X", true);
		}
	
		m_Symbol = _value;
		if(m_Visible)
		{
			m_Text.Show();
		}
		
	}

	
	public void Select(bool _value)
	{
		m_Hexagon.GlobalScale = 1.0f;
	}
	
	public bool IsClicked()
	{
		// A press counts when the touch's previous state was Pressing and it lands within 40 units
		// of the tile.
		if(Util.AllowedTouchCheck() && CGame_Controller.Instance.Touch.m_PrevState == CGame_Controller._STATE.Pressing)
		{
			if(m_HexagonYellow.IsClickWithinRadius(Game.Instance.ConvertedPos,40))
			{
				if(Game.Instance.Main.Grid.FormulaState == CGrid._FormulaState.AwaitingNumber)
				{
					if(m_Value > -1)
					{
						// The expected kind is flipped before UpdateFormula, so the next click
						// needs the other kind.
						Game.Instance.Main.Grid.FormulaState = CGrid._FormulaState.AwaitingSymbol;
						Game.Instance.Main.Grid.UpdateFormula(this,true,true);
						return true;
					}
				}
				else if(Game.Instance.Main.Grid.FormulaState == CGrid._FormulaState.AwaitingSymbol)
				{
					if(m_Symbol != CGrid._HexagonValue.None)
					{
						Game.Instance.Main.Grid.FormulaState = CGrid._FormulaState.AwaitingNumber;
						Game.Instance.Main.Grid.UpdateFormula(this,true,true);
						return true;
					}
				}
			}
		}
		return false;
	}
	
	public void FixedUpdate()
	{
	
	}
	public void Update()
	{
		if(IsClicked())
		{
			// Clicks only ever select; the grid deselects through SetState.
			if(m_State == _HexagonState.None || m_State == _HexagonState.DeSelected)
			{
				m_State = _HexagonState.Selected;
			}
			else if (m_State == _HexagonState.Selected)
			{
				// Nothing as we only select
			}
		}
		
		switch(m_State)
		{
		case _HexagonState.None:
			break;
		case _HexagonState.Selected:
			// Fades at 10 per second, so a full fade takes about 0.1 s, roughly 0.17 per frame at
			// 60 frames a second.
			m_FadeAlpha += Time.deltaTime * 10.0f;
			break;
		case _HexagonState.DeSelected:
			m_FadeAlpha -= Time.deltaTime * 10.0f;
			break;
		}
		
		m_FadeAlpha = Mathf.Clamp(m_FadeAlpha,0.0f,1.0f);
		m_Hexagon.Alpha = m_FadeAlpha;
	}
	
	public void Destroy()
	{
		Util.Destroy(ref m_Text);
	}
}
