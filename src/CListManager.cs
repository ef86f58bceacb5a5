/*
 * Loads named word lists from one text resource and hands them out at random for word games. Load
 * parses each list's header, words and categories to skip. GetRandomUnusedList and GetSpecificList
 * copy a list into one shared CList, which CreateWordList and GetRandomWordFromList draw from.
 * Each list has a Used flag, and once all are used every flag is cleared. Header lookups are
 * case-insensitive and need equal length, so they act as whole-name matches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class CListManager
{
	public enum _ListType
	{
		List,
		Ryhme,
		Word
	}
	
	/// <summary>
	/// One parsed list; Load sets every list's type to Word.
	/// </summary>
	public class CList
	{
		private CListManager._ListType m_ListType		= _ListType.List;
		private string 		m_Header					= string.Empty;
		private List<string> m_Words					= new List<string>();
		private List<string> m_CategoriesToIgnore		= new List<string>();
		private bool m_Used								= false;
		
		public CListManager._ListType ListType
		{
			get{return m_ListType;}
			set{m_ListType = value;}
		}
		
		public string Header
		{
			get{return m_Header;}
			set{m_Header = value;}
		}
		
		public List<string> Words
		{
			get{return m_Words;}
			set{m_Words = value;}
		}
		
		public List<string> CategoriesToIgnore
		{
			get{return m_CategoriesToIgnore;}
			set{m_CategoriesToIgnore = value;}
		}
		
		public bool Used
		{
			get{return m_Used;}
			set{m_Used = value;}
		}
	}
	
	private List<CList> m_Lists = new List<CList>();
	/// <summary>
	/// The shared copy returned by the lookups. Each successful lookup overwrites it, so an earlier
	/// returned reference sees the new contents.
	/// </summary>
	private CList 		m_ChosenList	= new CList();

	/// <summary>
	/// Words drawn by CreateWordList without repeats, measured by MinMaxWordSizeFromWordList.
	/// </summary>
	private List<string>  m_ChosenWordsFromList = new List<string>();

	public List<string> ChosenWordsFromList
	{
		get{return m_ChosenWordsFromList;}
		set{m_ChosenWordsFromList = value;}
	}
	
	public void Initialise()
	{
		Load();		
		LoadUsedData();
	}

	private void Load()
	{
		TextAsset __asset = (TextAsset)Resources.Load("data/lists/lists",typeof(TextAsset));
		if(__asset == null) 
		{
			Util.Log(this,"Missing Resource Text File");
			return;
		}
			
		string __read = string.Empty;
		MemoryStream __stream = new MemoryStream(__asset.bytes);

		CList __list = null;
		
		bool __bFirst = true;
		
		using(StreamReader __reader = new StreamReader(__stream))
		{
			while((__read = __reader.ReadLine()) != null)
			{
				// Is there an Ignore List
				if(__read.IndexOf("@ignore:", StringComparison.OrdinalIgnoreCase) != -1)
				{
					if(__read.Length >= 9)
					{
						// Skips the eight characters of @ignore:, taking the tag as the line
						// start. Entries are not trimmed, so in "@ignore:Fruit, Animals" the
						// second keeps its leading space and won't match the header Animals.
						string __cat= __read.Substring(8);
					
						string [] __split = __cat.Split(',');
					
						if(__split.Length > 0)
						{
							for(int i=0;i< __split.Length; i ++)
							{
								__list.CategoriesToIgnore.Add(__split[i]);
							}
						}
					}

					
				}
				else if(__read == "~" || __bFirst)
				{
					if(__read == "~")
					{
						// Reads the header line so it isn't stored as a word.
						__read = __reader.ReadLine();
					}
					__list = new CList();
					__list.ListType = _ListType.Word;
					__list.Header = __read;	
					__list.CategoriesToIgnore.Clear();
					__bFirst = false;					
					m_Lists.Add(__list);

				}
				else
				{
					__list.Words.Add(__read);
				}
			}
		}
			
		__stream.Close();
	}
	
	public void Destroy()
	{
		// Go through every list, and clear it.
		for(int i=0;i < m_Lists.Count;i ++)
		{
			m_Lists[i].Words.Clear();
		}
		
		m_Lists.Clear();
	}
	
	/// <summary>
	/// If every list is used, all flags are cleared first. A header is picked among unused ones,
	/// and the matching list's words and ignore categories are copied into the shared list.
	/// _setflag decides whether the pick is marked used.
	/// </summary>
	public CList GetRandomUnusedList(bool _setflag)
	{
		// Get the names of the unused lists....
		List<string> __unused = new List<string>();
		
		for(int i=0;i< m_Lists.Count;i++)
		{
			if(!m_Lists[i].Used)
			{
				__unused.Add(m_Lists[i].Header);
			}
		}
		
		if(__unused.Count == 0)
		{
			ResetListData();
			Util.Log(this,"Reset Word Lists");
			for(int i=0;i< m_Lists.Count;i++)
			{
				__unused.Add(m_Lists[i].Header);
			}
		}
		
		int __random = UnityEngine.Random.Range(0,__unused.Count);
		string __str = __unused[__random];
		
		for(int i=0; i< m_Lists.Count; i ++)
		{
			if(m_Lists[i].Header.Length == __str.Length &&
				m_Lists[i].Header.IndexOf(__str,StringComparison.OrdinalIgnoreCase) != -1 )
			{
				if(_setflag)
				{
					m_Lists[i].Used = true;
				}

				SaveUsedData();
				m_ChosenList.Words.Clear();
				m_ChosenList.Header = m_Lists[i].Header;
				for(int j=0;j < m_Lists[i].Words.Count; j++)
				{
					m_ChosenList.Words.Add(m_Lists[i].Words[j]);
				}
				
				m_ChosenList.CategoriesToIgnore = new List<string>(m_Lists[i].CategoriesToIgnore);
				m_ChosenList.Used = m_Lists[i].Used;
				 
				return m_ChosenList;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Whole-name match that also needs the list marked used.
	/// </summary>
	public bool HasListBeenUsed(string _name)
	{
		for(int i=0;i< m_Lists.Count;i ++)
		{
			if(m_Lists[i].Header.IndexOf(_name,StringComparison.OrdinalIgnoreCase) != -1 &&
				m_Lists[i].Header.Length == _name.Length && m_Lists[i].Used)
			{
				return true;
			}
		}
		
		return false;
	}
	
	public CList GetSpecificList(string _name)
	{
		for(int i=0; i< m_Lists.Count; i ++)
		{
			if(m_Lists[i].Header.IndexOf(_name,StringComparison.OrdinalIgnoreCase) != -1 &&
				m_Lists[i].Header.Length == _name.Length )
			{
				m_ChosenList.Words.Clear();
				m_ChosenList.Header = m_Lists[i].Header;
				for(int j=0;j < m_Lists[i].Words.Count; j++)
				{
					m_ChosenList.Words.Add(m_Lists[i].Words[j]);
				}
				m_ChosenList.CategoriesToIgnore = new List<string>(m_Lists[i].CategoriesToIgnore);
				m_ChosenList.Used = false;
				
				return m_ChosenList;
			}
		}
		
		return null;
	}
	
	public void SetListUsage(string _name,bool _value)
	{
		for(int i=0; i< m_Lists.Count;i++)
		{
			if(m_Lists[i].Header.IndexOf(_name,StringComparison.OrdinalIgnoreCase) != -1 &&
				m_Lists[i].Header.Length == _name.Length)
			{
				m_Lists[i].Used = _value;
				return;
			}
		}
	}
	
	public void ResetListData()
	{
		for(int i=0;i< m_Lists.Count; i++)
		{
			m_Lists[i].Used = false;
		}
		
		SaveUsedData();
	}
	
	/// <summary>
	/// Starts at (99, 0) so the first word sets both ends; an empty list returns (99, 0). For
	/// example, cat and horse give (3, 5).
	/// </summary>
	public Vector2 MinMaxWordSizeFromWordList()
	{
		Vector2 __minmax = new Vector2(99,0);
		for(int i=0;i< m_ChosenWordsFromList.Count; i++)
		{
			if(m_ChosenWordsFromList[i].Length < __minmax.x)
			{
				__minmax.x = m_ChosenWordsFromList[i].Length;
			}
			if(m_ChosenWordsFromList[i].Length > __minmax.y)
			{
				__minmax.y = m_ChosenWordsFromList[i].Length;
			}
		}
	
		return __minmax;
	}
	
	/// <summary>
	/// Draws without repeats by removing each pick from a working copy. The request is clamped to
	/// the list size, so 10 from 6 words gives all 6 in random order.
	/// </summary>
	public void CreateWordList(int _amount)
	{
		if(m_ChosenList == null)
		{
			Util.Log(this, "We do not have a list to pick from.");
			return;
		}
		
		if(m_ChosenList.Words.Count == 0)
		{
			Util.Log(this, "no words in the chosen list");
			return;
		}
		
		_amount = Mathf.Clamp(_amount,0,m_ChosenList.Words.Count);
		
		m_ChosenWordsFromList.Clear();
		
		List<string> __words = new List<string>();
		
		for(int i=0;i< m_ChosenList.Words.Count; i++)
		{
			__words.Add(m_ChosenList.Words[i]);
		}
		
		int __amount = _amount;
		
		do 
		{
			int __random = UnityEngine.Random.Range(0,__words.Count);
			m_ChosenWordsFromList.Add(__words[__random]);
			__words.RemoveAt(__random);
			__amount--;
		} while (__amount > 0);
		
	}
	
	/// <summary>
	/// True when one of _src's ignore categories equals _check's header, ignoring case.
	/// </summary>
	public bool IsCategoryInIgnoreList(CList _src, CList _check)
	{
		for(int i=0; i< _src.CategoriesToIgnore.Count; i++)
		{
			if(_src.CategoriesToIgnore[i].IndexOf(_check.Header,StringComparison.OrdinalIgnoreCase) != -1 &&
				_src.CategoriesToIgnore[i].Length == _check.Header.Length)
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Draws from the whole shared list, so repeats can occur.
	/// </summary>
	public string GetRandomWordFromList()
	{
		if(m_ChosenList != null)
		{
			int __random = UnityEngine.Random.Range(0,m_ChosenList.Words.Count);
			return m_ChosenList.Words[__random];
		}
		
		return string.Empty;
	}
	
	/// <summary>
	/// Gathers words of exactly _length letters from other lists, skipping the original (by exact,
	/// case-sensitive header) and any list it ignores. Returns an empty string when none fit.
	/// </summary>
	public string GetRandomWord(int _length, CList _originalcategory)
	{
		List<string> __list = new List<string>();
		
		for(int i=0;i< m_Lists.Count;i++)
		{
			if(!IsCategoryInIgnoreList(_originalcategory,m_Lists[i]))
			{
				if(m_Lists[i].Header != _originalcategory.Header)
				{
					for(int j=0; j< m_Lists[i].Words.Count; j++)
					{
						if(m_Lists[i].Words[j].Length == _length)
						{
							__list.Add(m_Lists[i].Words[j]);
						}
					}
				}
			}
			else
			{
				Util.Log(this,"Ignore Category: " + m_Lists[i].Header);
			}
		}
		
		if(__list.Count > 0)
		{
			int __random = UnityEngine.Random.Range(0,__list.Count);
			return __list[__random];
		}
		
		__list.Clear();
		return string.Empty;
	}
	
	/// <summary>
	/// The same search over every list, with no exclusions.
	/// </summary>
	public string GetRandomWord(int _length)
	{
		List<string> __list = new List<string>();
		
		for(int i=0;i< m_Lists.Count;i++)
		{
			for(int j=0; j< m_Lists[i].Words.Count; j++)
			{
				if(m_Lists[i].Words[j].Length == _length)
				{
					__list.Add(m_Lists[i].Words[j]);
				}
			}
		}
		
		if(__list.Count == 0)
		{
			return string.Empty;
		}
		
		int __random = UnityEngine.Random.Range(0,__list.Count);
		return __list[__random];
	}
	
	private void LoadUsedData()
	{
	}
	
	private void SaveUsedData()
	{
	}
}
