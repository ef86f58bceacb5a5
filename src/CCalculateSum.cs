/*
 * Builds a formula string from alternating numbers and operator symbols and evaluates it strictly
 * left to right, without operator precedence.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CCalculateSum : CBaseClass
{
	private int m_Answer = new int();
	private string m_Formula = string.Empty;

	public CCalculateSum()
	{
	}
	public int Answer { get { return m_Answer; } }
	public string Formula { get { return m_Formula; } }
	
	public void CalculateSum(List<int> _numbers, List<CGrid._HexagonValue> _symbols)
	{
		// On an empty list, the previous Answer and Formula stay as they were.
		if(_numbers.Count <= 0)
		{
			Util.Log(this, "We have a problem! there are no numbers in the list.");
			return;
		}
		Util.Log(this, "Numbers Count: "+_numbers.Count.ToString());
			
		m_Formula = _numbers[0].ToString();
		m_Answer = _numbers[0];
		for(int i = 1; i < _numbers.Count; i++)
		{
			// Symbol i-1 joins numbers i-1 and i. For [2,3,4] with Addition then Multiplication,
			// the formula is 2+3*4 and the answer is (2+3)*4 = 20. Any other symbol value skips
			// that number.
			if(_symbols[i-1] == CGrid._HexagonValue.Addition)
			{
				m_Formula = m_Formula + "+" + _numbers[i];
				m_Answer+= _numbers[i];
				continue;
			}
			if(_symbols[i-1] == CGrid._HexagonValue.Subtraction)
			{
				m_Formula = m_Formula + "-" + _numbers[i];
				m_Answer-= _numbers[i];
				continue;
			}
			if(_symbols[i-1] == CGrid._HexagonValue.Multiplication)
			{
				m_Formula = m_Formula + "*" + _numbers[i];
				m_Answer*= _numbers[i];
				continue;
			}
		}	
		Util.Log(this, "Final Value: "+m_Answer.ToString());
	}
}
