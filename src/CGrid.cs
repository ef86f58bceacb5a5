/*
 * Holds the board of hexagon tiles for a sum puzzle. Build places the tiles once, and StartGrid
 * scatters random numbers and operator symbols over hidden tiles. Each tile click feeds
 * UpdateFormula, which rebuilds the shown formula and its result from the ordered selection and
 * tells the main game when the result hits the round's answer. CalculateScore turns the selection
 * into points. Reset clears the selection and tops up the board, so filled tiles grow across
 * rounds until fewer than four empty ones remain.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using fenrolio;


public class CGrid : CBaseClass 
{
	/// <summary>
	/// Enforces alternation. A number must be followed by a symbol and a symbol by a number; tiles
	/// read this when clicked, and RemoveItemFromFormula sets it from the last tile left.
	/// </summary>
	public enum _FormulaState
	{
		AwaitingSymbol,
		AwaitingNumber
	}

	/// <summary>
	/// Codes stored on a tile. Addition to Multiplication match symbol draws 1 to 3, and None marks
	/// a tile with no operator.
	/// </summary>
	public enum _HexagonValue
	{
		Value,
		Addition,
		Subtraction,
		Multiplication,
		None = 99
	}

	/// <summary>
	/// Symbol ceilings per round, indexed by Main.Round; a round of 10 or more would run past these
	/// ten entries. Drawn values cast to _HexagonValue, so 1 = Addition, 2 = Subtraction, 3 =
	/// Multiplication, and a draw of 4 or 5 is also Multiplication.
	/// </summary>
	private readonly int [] SYMBOLS_EASY 	= {1,1,2,2,3,3,3,3,3,3};
	private readonly int [] SYMBOLS_MEDIUM 	= {3,3,3,3,3,3,4,4,4,4};
	private readonly int [] SYMBOLS_HARD 	= {3,3,4,4,4,4,5,5,5,5};
	

	/// <summary>
	/// Starts awaiting a number, so the first pick must be a value tile.
	/// </summary>
	private _FormulaState 	 	m_FormulaState	= _FormulaState.AwaitingNumber;
	/// <summary>
	/// Tiles in the order they were picked; UpdateFormula reads them left to right.
	/// </summary>
	private List<CHexagon>		m_SelectedHexagons = new List<CHexagon>();
	private string 				m_Formula	= string.Empty;
	private int 				m_CalculatedValue	= 0;
	private bool 				m_WeHaveFoundValue	= false;

	
	private List<CHexagon> 	m_Hexagons 	= new List<CHexagon>();
	/// <summary>
	/// Tile count cached at the end of Build; Update and Destroy loop up to this.
	/// </summary>
	private int 			m_HexagonCount = 0;

	public _FormulaState FormulaState
	{
		get{return m_FormulaState;}
		set{m_FormulaState = value;}
	}

	public string Formula
	{
		get{return m_Formula;}
	}

	public int CalculatedValue
	{
		get{return m_CalculatedValue;}
	}

	public bool WeHaveFoundValue
	{
		get{return m_WeHaveFoundValue;}
	}
	

	public override void Initialise()
	{
		Build(Game.Instance.Main.QuadBatch);
	}

	public override void Update()
	{
		if(Game.Instance.Main.State == Game_Main._State.Playing)
		{
			for(int i=0;i<m_HexagonCount;i++)
			{
				m_Hexagons[i].Update();
			}
		}
	}

	/// <summary>
	/// Draws random tile indices and only counts draws that land on a hidden tile, so filled tiles
	/// are skipped. Easy fills 4 values and 2 symbols, Medium 8 and 3, and Hard 12 and 4.
	/// </summary>
	public void StartGrid()
	{
		// Random Number of Values and Symbols.
		int __values = 0;
		int __symbols = 0;
		
		if(Game.Instance.GameLevel == Game._GameLevel.Easy)
		{
			__values = 4;
			__symbols = 2;
		}
		else if( Game.Instance.GameLevel == Game._GameLevel.Medium)
		{
			__values = 8;
			__symbols = 3;
		}
		else if(Game.Instance.GameLevel == Game._GameLevel.Hard)
		{
			__values = 12;
			__symbols = 4;
		}
		
		int __random;
		
		do 
		{
			__random = UnityEngine.Random.Range(0,m_Hexagons.Count);
			
			if(!m_Hexagons[__random].Visible)
			{
				AddValueToHexagon(m_Hexagons[__random]);
				__values --;
			}
			
		} while (__values > 0);
		
		do 
		{
			__random = UnityEngine.Random.Range(0,m_Hexagons.Count);
			
			if(!m_Hexagons[__random].Visible)
			{
				AddSymbolToHexagon(m_Hexagons[__random]);
				__symbols --;
			}
			
		} while (__symbols > 0);

		// Reset also adds two values and a symbol while four or more tiles are empty, so on the
		// 59-tile board Easy starts with 6 values and 3 symbols.
		Reset();	// Clear the board, ready for action.


	}

	private void AddValueToHexagon(CHexagon _hexagon)
	{
		int __value = 0;
		
		// The integer Random.Range excludes its maximum, and both bounds rise with the round. On
		// Easy at round 3, Range(2 + 1, 8 + 6) gives 3 to 13, and at round 0 it gives 2 to 7. Hard
		// at round 0 gives 4 to 11.
		if(Game.Instance.GameLevel == Game._GameLevel.Easy)
		{
			__value = UnityEngine.Random.Range(2 + (Game.Instance.Main.Round / 2), 8 + ( Game.Instance.Main.Round * 2));
		}
		else if (Game.Instance.GameLevel == Game._GameLevel.Medium)
		{
			__value = UnityEngine.Random.Range(3 + (Game.Instance.Main.Round / 2), 10 + ( Game.Instance.Main.Round));
		}
		else if (Game.Instance.GameLevel == Game._GameLevel.Hard)
		{
			__value = UnityEngine.Random.Range(4 + (Game.Instance.Main.Round / 2), 12 + ( Game.Instance.Main.Round));
		}
		
		
		_hexagon.SetValue(__value, true);
		_hexagon.Visible = true;
	}

	private void AddSymbolToHexagon(CHexagon _hexagon)
	{
		int __number = 0;
		if(Game.Instance.GameLevel == Game._GameLevel.Easy)
		{
			__number = UnityEngine.Random.Range(1, SYMBOLS_EASY[Game.Instance.Main.Round]+1);	// The random range is exclusive
		}
		else if (Game.Instance.GameLevel == Game._GameLevel.Medium)
		{
			__number = UnityEngine.Random.Range(1, SYMBOLS_MEDIUM[Game.Instance.Main.Round]+1);	// The random range is exclusive
		}
		else if (Game.Instance.GameLevel == Game._GameLevel.Hard)
		{
			__number = UnityEngine.Random.Range(1, SYMBOLS_HARD[Game.Instance.Main.Round]+1);	// The random range is exclusive
		}

		// Draws above 3 are capped to Multiplication. On Hard at round 6 the draw is 1 to 5, so
		// three draws in five give Multiplication; Easy at round 0 always gives Addition.
		_hexagon.SetSymbol((CGrid._HexagonValue)Math.Min(__number, (int)_HexagonValue.Multiplication), true);
	}

	public void Reset()
	{
		for(int i=0; i < m_SelectedHexagons.Count; i++)
		{
			m_SelectedHexagons[i].SetState(_HexagonState.DeSelected);
		}
		
		m_SelectedHexagons.Clear();
		
		m_WeHaveFoundValue = false;
		m_CalculatedValue = 0;
		m_FormulaState = _FormulaState.AwaitingNumber;
		m_Formula = " ";
		Game.Instance.FormulaFont.Text(m_Formula, true);
		AddExtraStuffToGrid();
	}

	/// <summary>
	/// Undoes the last pick. With two or more picked, the last tile is dropped and the formula is
	/// rebuilt. The expected kind then follows the new last tile: a value (0 or above) asks for a
	/// symbol, and a symbol asks for a number. With one pick the board selection empties; with none
	/// nothing happens.
	/// </summary>
	public void RemoveItemFromFormula()
	{
		if(m_SelectedHexagons.Count > 1)
		{
			m_SelectedHexagons[m_SelectedHexagons.Count-1].SetState(_HexagonState.DeSelected);
			m_SelectedHexagons.RemoveAt(m_SelectedHexagons.Count-1);
	
			// Passing the current last tile with _add and _checklist false recomputes without
			// adding it again.
			UpdateFormula(m_SelectedHexagons[m_SelectedHexagons.Count-1],false,false);
			
			CHexagon __hexagon = m_SelectedHexagons[m_SelectedHexagons.Count-1];
			
			if(__hexagon.Value >= 0)
			{
				m_FormulaState = _FormulaState.AwaitingSymbol;
			}
			else if(__hexagon.Symbol != _HexagonValue.None)
			{
				m_FormulaState = _FormulaState.AwaitingNumber;
			}
		}
		else if(m_SelectedHexagons.Count == 1)
		{
			m_SelectedHexagons[0].SetState(_HexagonState.DeSelected);
			m_SelectedHexagons.Clear();
			m_Formula = " ";
			Game.Instance.FormulaFont.Text(m_Formula, true);
			m_FormulaState = _FormulaState.AwaitingNumber;
		}
	}

	/// <summary>
	/// Empty means no value (0 or below) and no symbol. Three tiles from a shuffled copy are
	/// filled: the first two with values and the third with a symbol.
	/// </summary>
	private void AddExtraStuffToGrid()
	{
		// We need to get some empty squares first, if they exist....
		List<CHexagon> __empty = new List<CHexagon>();
		
		for(int i=0;i<m_Hexagons.Count;i++)
		{
			if(m_Hexagons[i].Value <= 0 && m_Hexagons[i].Symbol == _HexagonValue.None)
			{
				__empty.Add(m_Hexagons[i]);
			}
		}
		
		if(__empty.Count > 3) 	// We need more than 3 empty spaces to add more stuff!
		{
			__empty = Util.ShuffleList<CHexagon>(__empty,15);
			
			for(int i = 0; i< 3; i ++)
			{
				if(i==0 || i == 1)
				{
					AddValueToHexagon(__empty[i]);
				}
				else if (i == 2)
				{
					AddSymbolToHexagon(__empty[i]);
				}
			}
		}
		__empty.Clear();
	}
	

	public override void Destroy()
	{
		for(int i=0;i<m_HexagonCount;i++)
		{
			m_Hexagons[i].Destroy();
		}
		
		m_Hexagons.Clear();
	}
	
	/// <summary>
	/// Symbol tiles keep Value at -1, so only number tiles are returned.
	/// </summary>
	public List<int> GetValues()
	{
		List<int> 	__list = new List<int>();
		
		for(int i=0;i<m_Hexagons.Count;i++)
		{
			if(m_Hexagons[i].Visible && m_Hexagons[i].Value > -1)
			{
				__list.Add(m_Hexagons[i].Value);
			}
		}
		
		return __list;
	}
	
	public List<CGrid._HexagonValue> GetSymbols()
	{
		List<CGrid._HexagonValue> 	__list = new List<CGrid._HexagonValue>();
		
		for(int i=0;i<m_Hexagons.Count;i++)
		{
			if(m_Hexagons[i].Visible)
			{
				if(m_Hexagons[i].Symbol == _HexagonValue.Addition ||
					m_Hexagons[i].Symbol == _HexagonValue.Subtraction ||
					m_Hexagons[i].Symbol == _HexagonValue.Multiplication)
				{
					__list.Add(m_Hexagons[i].Symbol);
				}
			}
		}
		
		return __list;
	}
	


	/// <summary>
	/// Compares references, so only the same tile object matches.
	/// </summary>
	private bool IsHexagonAlreadyInList(CHexagon _hexagon)
	{
		for(int i=0;i<m_SelectedHexagons.Count;i++)
		{
			if(m_SelectedHexagons[i] == _hexagon)
			{
				return true;
			}
		}
		
		return false;
	}


	/// <summary>
	/// Rebuilds the formula from scratch on each call. It evaluates strictly left to right with no
	/// operator precedence: each symbol applies the tile after it to the running total, and a
	/// trailing symbol changes nothing yet. For example, picks 3, +, 4, X, 2 give 3+4X2 = (3 + 4) x
	/// 2 = 14, not 11. With _checklist true, a tile already picked is ignored.
	/// </summary>
	public void UpdateFormula(CHexagon _hexagon, bool _add, bool _checklist)
	{
		
		if(IsHexagonAlreadyInList(_hexagon))
		{
			if(_checklist)
			{
				return;
			}
		}
		
		if(_add)
		{
			m_SelectedHexagons.Add(_hexagon);
		}

		// Let's build the formula....			
		m_Formula = m_SelectedHexagons[0].Value.ToString();
		m_CalculatedValue = m_SelectedHexagons[0].Value;
		
		for(int i=1;i<m_SelectedHexagons.Count;i++)
		{
			// Number tiles only add text here; their arithmetic is done by the symbol before them.
			if(m_SelectedHexagons[i].Value > 0)
			{
				m_Formula += m_SelectedHexagons[i].Value;
			}
			else if(m_SelectedHexagons[i].Symbol != _HexagonValue.None)
			{
				if(m_SelectedHexagons[i].Symbol == _HexagonValue.Addition)
				{
					m_Formula += "+";
					if(i < m_SelectedHexagons.Count -1)
					{
						m_CalculatedValue += m_SelectedHexagons[i+1].Value;
					}
				}
				else if(m_SelectedHexagons[i].Symbol == _HexagonValue.Subtraction)
				{
					m_Formula += "-";
					if(i < m_SelectedHexagons.Count -1)
					{
						m_CalculatedValue -= m_SelectedHexagons[i+1].Value;
					}
				}
				else if(m_SelectedHexagons[i].Symbol == _HexagonValue.Multiplication)
				{
					m_Formula += "X";
					if(i < m_SelectedHexagons.Count -1)
					{
						m_CalculatedValue *= m_SelectedHexagons[i+1].Value;
					}
				}
			}
		}
		
		Util.Log (this, "Calculated Value: " + m_CalculatedValue.ToString());
		
		Game.Instance.FormulaFont.Text(m_Formula, true);
		
		// Needing more than two tiles stops a lone number equal to the answer from completing the
		// sum.
		if(m_CalculatedValue == Game.Instance.Main.Sum.Answer && m_SelectedHexagons.Count > 2)
		{
			Game.Instance.Main.SumCompleted();
		}
		
	}

	/// <summary>
	/// Adds to the caller's score 100 per number, 25 for +, 50 for - and 100 for X. For example,
	/// 3+4X2 adds 300 + 25 + 100 = 425, shown as 00000425.
	/// </summary>
	public void CalculateScore(ref int _score)
	{
		for(int i=0;i< m_SelectedHexagons.Count; i++)
		{
			if(m_SelectedHexagons[i].Value >= 0)
			{
				_score += 100;
			}
			else if(m_SelectedHexagons[i].Symbol != _HexagonValue.None)
			{
				if(m_SelectedHexagons[i].Symbol == _HexagonValue.Addition)
				{
					_score += 25;
				}
				else if(m_SelectedHexagons[i].Symbol == _HexagonValue.Subtraction)
				{
					_score += 50;
				}
				else if(m_SelectedHexagons[i].Symbol == _HexagonValue.Multiplication)
				{
					_score += 100;
				}
			}
		}
		
		Game.Instance.ScoreFont.Text(_score.ToString("00000000"), true);
	}

	// ************************************************************
	// ************************************************************
	// ******** INTERNAL ************
	// ************************************************************
	// ************************************************************
	
	private void Build(CQuadBatch _batch)
	{
		// Lays out 59 tiles: six rows of nine, with alternate columns 45 units lower to stagger
		// the hexagons, then five on the upper columns. Rows step about 89 units, and list indices
		// run row by row.
		Add(new Vector3(76,267,0),_batch);
		Add(new Vector3(153,312,0),_batch);
		Add(new Vector3(231,267,0),_batch);
		Add(new Vector3(308,312,0),_batch);
		Add(new Vector3(385,267,0),_batch);
		Add(new Vector3(462,312,0),_batch);
		Add(new Vector3(539,267,0),_batch);
		Add(new Vector3(616,312,0),_batch);
		Add(new Vector3(693,267,0),_batch);
		
		Add(new Vector3(76,356,0),_batch);
		Add(new Vector3(153,401,0),_batch);
		Add(new Vector3(231,356,0),_batch);
		Add(new Vector3(308,401,0),_batch);
		Add(new Vector3(385,356,0),_batch);
		Add(new Vector3(462,401,0),_batch);
		Add(new Vector3(539,356,0),_batch);
		Add(new Vector3(616,401,0),_batch);
		Add(new Vector3(693,356,0),_batch);
		
		Add(new Vector3(76,444,0),_batch);
		Add(new Vector3(153,489,0),_batch);
		Add(new Vector3(231,444,0),_batch);
		Add(new Vector3(308,489,0),_batch);
		Add(new Vector3(385,444,0),_batch);
		Add(new Vector3(462,489,0),_batch);
		Add(new Vector3(539,444,0),_batch);
		Add(new Vector3(616,489,0),_batch);
		Add(new Vector3(693,444,0),_batch);
		
		Add(new Vector3(76,533,0),_batch);
		Add(new Vector3(153,578,0),_batch);
		Add(new Vector3(231,533,0),_batch);
		Add(new Vector3(308,578,0),_batch);
		Add(new Vector3(385,533,0),_batch);
		Add(new Vector3(462,578,0),_batch);
		Add(new Vector3(539,533,0),_batch);
		Add(new Vector3(616,578,0),_batch);
		Add(new Vector3(693,533,0),_batch);
		
		Add(new Vector3(76,622,0),_batch);
		Add(new Vector3(153,667,0),_batch);
		Add(new Vector3(231,622,0),_batch);
		Add(new Vector3(308,667,0),_batch);
		Add(new Vector3(385,622,0),_batch);
		Add(new Vector3(462,667,0),_batch);
		Add(new Vector3(539,622,0),_batch);
		Add(new Vector3(616,667,0),_batch);
		Add(new Vector3(693,622,0),_batch);
		
		Add(new Vector3(76,711,0),_batch);
		Add(new Vector3(153,756,0),_batch);
		Add(new Vector3(231,711,0),_batch);
		Add(new Vector3(308,756,0),_batch);
		Add(new Vector3(385,711,0),_batch);
		Add(new Vector3(462,756,0),_batch);
		Add(new Vector3(539,711,0),_batch);
		Add(new Vector3(616,756,0),_batch);
		Add(new Vector3(693,711,0),_batch);
		
		Add(new Vector3(76,800,0),_batch);
		Add(new Vector3(231,800,0),_batch);
		Add(new Vector3(385,800,0),_batch);
		Add(new Vector3(539,800,0),_batch);
		Add(new Vector3(693,800,0),_batch);		
		
		m_HexagonCount = m_Hexagons.Count;
	}
	
	/// <summary>
	/// Position is set before Initialise because the tile builds its quads and label there.
	/// </summary>
	private void Add(Vector3 _position, CQuadBatch _batch)
	{
		CHexagon __hex = new CHexagon();
		__hex.Position = _position;
		__hex.Initialise(_batch);
		
		m_Hexagons.Add(__hex);
	}
}
