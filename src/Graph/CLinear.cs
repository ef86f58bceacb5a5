/*
 * Plays back a track of Vector4 keys over time, interpolating linearly between neighbouring keys.
 * Keys are added with their times, then CalculatePercentages turns each time into a fraction of
 * the largest time. Update relies on those fractions, so it must run after that step. Each Update
 * advances the elapsed time, wraps or clamps it at the end, and writes the interpolated value
 * through the ref argument.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;

 namespace Graph
 {
 	[Serializable]
   	public class CLinear
   	{
		public class Key
		{
			public Vector4 m_Data;
			public double m_Time;
			public double m_Percent;
		}
	
		public class KeyData
		{
			public int m_iID;
			public float m_Percentage;
		}
	
		public List<Key> m_pTable = new List<Key>();
		private double m_MaxTime;
		
		private bool m_Loopable = true;
		private bool m_DeleteWhenFinished = true;
		private bool m_Delete = false;
		private double m_TimeThroughAnim;

		private KeyData m_KeyData = new KeyData();
	
		public List<Key> Table { get { return m_pTable; } }
		public double MaxTime { get { return m_MaxTime; } }
		public KeyData KeyDataPtr { get { return m_KeyData; } }
		
		public bool Loopable { get { return m_Loopable; } set { m_Loopable = value; } }
		public bool DeleteWhenFinished { get { return m_DeleteWhenFinished; } set { m_DeleteWhenFinished = value; } }
		public bool Delete { get { return m_Delete; } }
		
		public double TimeThroughAnim { get { return m_TimeThroughAnim; } set{ m_TimeThroughAnim = value; } }
		
		public void Add(Vector4 _value, double _time)
		{
			Key zKey = new Key();
			zKey.m_Data = _value;
			zKey.m_Time = _time;
		
			Table.Add(zKey);
		
			// The largest time seen becomes the track length used by CalculatePercentages and
			// Update.
			if(_time >= m_MaxTime)
				m_MaxTime = _time;
		}

		public void CalculatePercentages()
		{
			double zMultiplyFactor = 1.0 / m_MaxTime;
			foreach(var Key in Table)
			{
				Key.m_Percent = Key.m_Time * zMultiplyFactor;
			}
		}

		public void Update(float _time, ref Vector4 _value)
		{
			m_TimeThroughAnim+= _time;
			
			if(m_TimeThroughAnim >= m_MaxTime)
			{
				// A looping track restarts at zero and drops any overshoot; otherwise time holds
				// at the end, and Delete is raised if DeleteWhenFinished is set.
				if(Loopable == true)
					m_TimeThroughAnim = 0;
				else
				{
					m_TimeThroughAnim = m_MaxTime;
					if(DeleteWhenFinished == true)
					{
						m_Delete = true;
					}
				}
			}
			double zPercentTop = 1.0 / m_MaxTime * m_TimeThroughAnim;
	    	GetValueAtPercent(zPercentTop, ref _value);
		}
		
		public void GetValueAtPercent(double percent, ref Vector4 value)
		{
			if(Table.Count == 0)
			    return;
	
			if(percent <= 0)
			{
			    value = Table[0].m_Data;
			    m_KeyData.m_iID = 0;
			    return;
			}
			if(percent >= 1.0)
			{
			    value = Table[Table.Count-1].m_Data;
			    m_KeyData.m_iID = Table.Count-1;
			    return;
			}
	
			Key zFirstKey = null;
			Key zSecondKey = null;
			// Keys are scanned in insertion order, so the search assumes they were added with
			// ascending times. For example, keys at 0, 1 and 2 give fractions 0, 0.5 and 1, and
			// fraction 0.75 falls between keys 1 and 2.
			for(int i = 0; i < Table.Count-1; i++)
			{
			    zFirstKey = Table[i];
			    zSecondKey = Table[i+1];
			    if(percent >= zFirstKey.m_Percent && percent <= zSecondKey.m_Percent)
			    {
			        m_KeyData.m_iID = i;
			        CalcFinalValue(ref percent, ref zFirstKey, ref zSecondKey, ref value);
			        return;
			    }
			}
		}
		
		void CalcFinalValue(ref double percent, ref Key first, ref Key second, ref Vector4 value)
		{
			float zNormalise = (float)(1.0 / (second.m_Percent - first.m_Percent));
	    
		    // Gives the position within the segment: for fraction 0.75 between 0.5 and 1, this is
		    // 0.25 * 2 = 0.5, halfway between the two keys.
		    float zTimePercentOnSection = (float)((percent - first.m_Percent) * zNormalise);
		    
	    	m_KeyData.m_Percentage = zTimePercentOnSection;
	    
		    value.x = Mathf.Lerp(first.m_Data.x, second.m_Data.x, zTimePercentOnSection);
		    value.y = Mathf.Lerp(first.m_Data.y, second.m_Data.y, zTimePercentOnSection);
		    value.z = Mathf.Lerp(first.m_Data.z, second.m_Data.z, zTimePercentOnSection);
		    value.w = Mathf.Lerp(first.m_Data.w, second.m_Data.w, zTimePercentOnSection);
		}
		
		public int CurrentKeyID()
		{
			return m_KeyData.m_iID;
		}
		
		public bool Finished()
		{
			if(Table.Count == 0)
				return true;
			
			// Update resets a looping track to zero, so after an Update a looping track only
			// reports finished while it is empty.
			if(m_TimeThroughAnim >= m_MaxTime)
				return true;
			
			return false;
		}
		
		public void Clear()
		{
			m_TimeThroughAnim = 0;
			// The maximum time starts again from the keys added after this.
			m_MaxTime = 0;
			// m_Delete and the last key data are kept.
			m_pTable.Clear();
		}
	}
}
