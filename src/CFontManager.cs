using UnityEngine;
using System.Collections.Generic;

public class CFontManager : MonoBehaviour
{
	public bool m_UpdateOnValidate = false;

	public bool UpdateOnValidate
	{
		get
		{
			return m_UpdateOnValidate;
		}
		set
		{
			m_UpdateOnValidate = value;
		}
	}

	public static CFontManager	Instance;
	
	[System.Serializable]
	public class CFontData
	{
		public string m_Name = string.Empty;
		public TextAsset m_FontXmlFile = new TextAsset();
		public string m_BaseFolder = string.Empty;
		//Runtime
		private CLargeBitmapFont m_Font;

		public CLargeBitmapFont Font
		{
			get
			{
				return m_Font;
			}
			set
			{
				m_Font = value;
			}
		}
	}
	
	public List<CFontData> m_Fonts = new List<CFontData>();

	private void LoadFontData()
	{
		//go through all fonts creating the base
		foreach(CFontData _data in m_Fonts)
		{
			// Fonts that already exist are skipped, so repeated OnValidate calls do not re-create
			// them. Null entries are ignored.
			if(_data != null && _data.Font == null)
			{
				//Create the font
				_data.Font = new CLargeBitmapFont();
				//Initialise the font via its xml params
				_data.Font.InitialiseFromXml(_data.m_BaseFolder + _data.m_FontXmlFile.name);
			}
		}
	}

	void OnValidate()
	{
		if(UpdateOnValidate == true)
		{
			LoadFontData();
		}
		
		//singleton it
		Instance = this;
	}
	
	/*==========================================================================================================
FUNCTION:		CFontManager::Start
PURPOSE:		Starts the manager
INPUT:			
OUTPUT:		
==========================================================================================================*/
	void Start()
	{
		// Entries created earlier by OnValidate are kept rather than rebuilt.
		LoadFontData();

		//singleton it
		Instance = this;

	}

	/*==========================================================================================================
FUNCTION:		CFontManager::Find
PURPOSE:		Finds the font
INPUT:		
OUTPUT:		
==========================================================================================================*/
	public CLargeBitmapFont Find(string _name)
	{
		//Go through all the fonts
		foreach (CFontData _data in m_Fonts)
		{
			//If the names match
			if(_data.m_Name.IndexOf(_name, System.StringComparison.OrdinalIgnoreCase) != -1)
			{
				// This may be null if the fonts have not been loaded yet.
				return _data.Font;
			}
		}
		
		return null;
	}

	/*==========================================================================================================
FUNCTION:		CFontManager::Destroy
PURPOSE:		Destroys the font lists
INPUT:		
OUTPUT:		
==========================================================================================================*/
	private void Destroy()
	{
		foreach (CFontData _data in m_Fonts)
		{
			// Every entry and its Font must be non-null here, or this throws.
			_data.Font.Destroy();
			_data.Font = null;
		}
		
		//Kill the old container
		m_Fonts.Clear();
	}
}
