/*
 * Collects log messages and draws them as rows of GUI labels that scroll with the keyboard. The
 * constructor builds one 20-pixel row per twentieth of the screen height, but only if on-screen
 * logging is on at that moment. Render draws with GUI.Label, so it belongs in OnGUI, and it shows
 * messages starting from m_TextOffset.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class Logging
{
    public class LogLine
    {
		public Rect m_Rect = new Rect(0,0,0,0);
    }
	
    public static Logging m_pInstance;
	private List<string> m_LogText = new List<string>();
	private int m_TextOffset = 0;
	
    private List<LogLine> m_pLogs = new List<LogLine>();
	
	private GUIStyle m_pStyle = new GUIStyle();
		
	private bool m_Locked = false;
	
	private float m_ClickTimer = 0;
	
	/// <summary>
	/// A 600-pixel-high screen gives 30 rows, at y 0 to 580.
	/// </summary>
	private float m_ScreenDiv = Screen.height/20f;
	
    public Logging()
    {
        m_pInstance = this;
		
		if(Game.Instance.AllowOnScreenLogging == true)
		{
	    	for(int i = 0; i < m_ScreenDiv; i++)
	    	{
			    LogLine log = new LogLine();
		        log.m_Rect.Set(0, i*20, 800, 20);
				m_pLogs.Add(log);
	    	}
	    	m_pStyle.normal.textColor = Color.black;
		}
    }
	
	public void Message(string message)
	{
		m_LogText.Add(message);
		
		// Once messages outnumber rows, each new one scrolls the view by one unless it is locked:
		// with 30 rows, message 31 moves the offset to 1.
		if(m_LogText.Count > m_ScreenDiv && !m_Locked)
			m_TextOffset++;
	}
	

	public void Render()
	{
		m_ClickTimer-= Game.Instance.FrameTick;
		// Home and F1 share a 0.32 s timer, so a held key toggles once rather than every frame;
		// PageUp, PageDown and End act on every frame they are held.
		if(m_ClickTimer <= 0)
		{
			if (Input.GetKey( KeyCode.Home))
			{
				m_Locked = !m_Locked;
				m_ClickTimer = 0.32f;
			}
		}

		if(Input.GetKey(KeyCode.PageUp))
		{
			m_TextOffset--;
			if(m_TextOffset <= 0)
				m_TextOffset = 0;
		}
		
		if(Input.GetKey(KeyCode.PageDown))
		{
			m_TextOffset++;
			if(m_TextOffset > m_LogText.Count)
				m_TextOffset = m_LogText.Count;
		}

		if (Input.GetKey( KeyCode.F1)  &&  m_ClickTimer <= 0 )
		{
			Game.Instance.AllowOnScreenLogging = !Game.Instance.AllowOnScreenLogging;
			m_ClickTimer = 0.32f;
		}

		if (Input.GetKey( KeyCode.End))
		{
			m_TextOffset = m_LogText.Count-1;
			if(m_TextOffset < 0)
				m_TextOffset = 0;
		}

		if(Game.Instance != null)
		{
			if(Game.Instance.AllowOnScreenLogging == true)
			{
				int index = 0;
		    	foreach(LogLine log in m_pLogs)
		    	{
		    		if(index+m_TextOffset < m_LogText.Count)
		    			GUI.Label(log.m_Rect, m_LogText[index+m_TextOffset], m_pStyle);
		    		index++;
		    	}
			}
		}
	}
}
