/*
 * Holds labelled settings in memory as strings and mirrors them to Unity PlayerPrefs. For each
 * value registered with AddValue, a string already stored under the same key replaces the default.
 * Save writes every entry back, and Destroy does the same.
 */
using System.Collections.Generic;
using System;

using UnityEngine;

public class CPlayerPrefs
{
	public enum _Type { eInt, eFloat, eBool, eString }
	
	public class CUserData
	{
		private _Type m_ValueType;
		private string m_ValueLabel = String.Empty;
		private string m_Value = String.Empty;

		public string ValueLabel{ get{ return m_ValueLabel; }set{ m_ValueLabel = value; } }
		public _Type ValueType{ get{ return m_ValueType; }set{ m_ValueType = value; } }
		public string Value{ get{ return m_Value; }set{ m_Value = value; } }
	}
	
	private List<CUserData> m_Data = new List<CUserData>();
	
	public CPlayerPrefs()
	{
	}
	
	public void AddValue(string _label, _Type _type, string _value)
	{
		CUserData newvalue = new CUserData();
		newvalue.ValueLabel = _label;
		newvalue.ValueType = _type;
		newvalue.Value = _value;
		m_Data.Add(newvalue);
		
		if(PlayerPrefs.HasKey(_label) == true)
		{
			newvalue.Value = PlayerPrefs.GetString(_label);
		}
	}
	
	public void Initialise(){}

	public CUserData GetValue(string _label)
	{
		for(int i = 0; i < m_Data.Count; i++)
		{
			// Matches when the stored label contains _label, ignoring case, so "Sc" would find
			// "Score"; the first such entry is returned.
			if(m_Data[i].ValueLabel.IndexOf(_label, StringComparison.OrdinalIgnoreCase) != -1)
			{
				return m_Data[i];
			}
		}
		return null;
	}
	
	public void SetValue(string _label, _Type _type, string _value)
	{
		for(int i = 0; i < m_Data.Count; i++)
		{
			if(m_Data[i].ValueLabel.IndexOf(_label, StringComparison.OrdinalIgnoreCase) != -1)
			{
				// Every label containing _label is updated, but only when the type is eString;
				// other types leave the value unchanged.
				if( _type == _Type.eString)
					m_Data[i].Value = _value;
			}
		}
	}
	
	public void Save()
	{
		for(int i = 0; i < m_Data.Count; i++)
		{
			PlayerPrefs.SetString(m_Data[i].ValueLabel, m_Data[i].Value);
		}
		PlayerPrefs.Save();
	}
	
	public void Load()
	{		
	}
	
	public void Destroy()
	{
		Save();
	}
	
	public void Delete()
	{
		// Clears every PlayerPrefs key, not just these entries, and leaves the in-memory list as
		// it is.
		PlayerPrefs.DeleteAll();
	}
}
