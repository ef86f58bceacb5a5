using System.Xml;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace fenrolio
{
	[System.Serializable]
	public class Atlas_Image
	{
		private long m_HashCode;
		private int m_iRotated;
		private Atlas_Sheet m_pContactSheet;
		private string m_cFilename = string.Empty;
	
		public Vector2 m_vSize = new Vector2(0.0f, 0.0f);
		public Vector2 m_vTrimSize = new Vector2(0.0f, 0.0f);
		public Vector4 m_vTrimPosition = new Vector4(0.0f, 0.0f, 0.0f, 0.0f);
		private Vector2 m_vPosition = new Vector2(0.0f, 0.0f);
		public Rect m_vUV = new Rect(0.0f, 0.0f, 0.0f, 0.0f);

		public long HashCode
		{
			get
			{
				return m_HashCode;
			}

			set
			{
				m_HashCode = value;
			}
		}
	
		public string Filename
		{
			get
			{
				return m_cFilename;
			}

			set
			{
				m_cFilename = value;
			}
		}

		public Vector2 Size
		{
			get
			{
				return m_vSize;
			}

			set
			{
				m_vSize = value;
			}
		}

		public Vector2 TrimSize
		{
			get
			{
				return m_vTrimSize;
			}

			set
			{
				m_vTrimSize = value;
			}
		}

		public Vector4 TrimPosition
		{
			get
			{
				return m_vTrimPosition;
			}

			set
			{
				m_vTrimPosition = value;
			}
		}

		public int Rotated
		{
			get
			{
				return m_iRotated;
			}

			set
			{
				m_iRotated = value;
			}
		}

		public Vector2 Position
		{
			get
			{
				return m_vPosition;
			}

			set
			{
				m_vPosition = value;
			}
		}

		public Rect UV
		{
			get
			{
				return m_vUV;
			}

			set
			{
				m_vUV = value;
			}
		}
		public Atlas_Sheet Sheet
		{
			get
			{
				return m_pContactSheet;
			}

			set
			{
				m_pContactSheet = value;
			}
		}

		/*==========================================================================================================
	FUNCTION:		Atlas_Image::Load
	PURPOSE:		Load the data from Xml
	INPUT:			_node	- the node to parse
	OUTPUT:		
==========================================================================================================*/
		public void Load(XmlNode _node)
		{
			Filename = Filename.TrimStart('/');
			// Every attribute read here is required. A missing one makes the indexer return null
			// and throws, and a malformed number throws from the parse.
			Filename = _node.Attributes["Filename"].InnerText;
			Size = Util.Parse2(_node.Attributes["Size"].InnerText);
			TrimSize = Util.Parse2(_node.Attributes["TrimSize"].InnerText);
			TrimPosition = Util.Parse4(_node.Attributes["TrimPos"].InnerText);
			Rotated = int.Parse(_node.Attributes["Rotated"].InnerText);
			Position = Util.Parse2(_node.Attributes["Position"].InnerText);

			//Convert the UV bounds into a Unity3d Rect
			Vector4 temp = Util.Parse4(_node.Attributes["UV"].InnerText);
			// UV attribute holds (left, top, right, bottom) measured from the top edge. Unity's
			// Rect measures from the bottom, so y is flipped. For example (0.25, 0.5, 0.75, 0.75)
			// gives height 0.25 and y = (1 - 0.5) - 0.25 = 0.25, so Rect(0.25, 0.25, 0.5, 0.25).
			float heightscale = temp.w - temp.y;
			UV = new Rect(temp.x, (1.0f - temp.y) - heightscale, temp.z - temp.x, heightscale);

			// The hash is taken from the trimmed name, so Find(hash) only matches names hashed the
			// same way without a leading '/'.
			Filename = Filename.TrimStart('/');
			Util.Hash(Filename,ref m_HashCode);
		}
	}

	/*************************************************************************************************************

							ATLAS CONTAINER

**************************************************************************************************************/
	public class Atlas_Sheet
	{
	
	
		private Texture2D m_pTexture;
		private bool m_SheetLoaded;
		private float m_fPercentUsed;
		private string m_cBaseFolder = string.Empty;
		private string m_cFilename = string.Empty;
		private Vector2 m_vSize = new Vector2(0.0f, 0.0f);
		private List<Atlas_Image> m_pImages = new List<Atlas_Image>();

		public Texture2D TexturePtr
		{
			get
			{
				return m_pTexture;
			}
		}

		public bool SheetLoaded
		{
			get
			{
				return m_SheetLoaded;
			}

			set
			{
				m_SheetLoaded = value;
			}
		}

		public int ImageCount
		{
			get
			{
				return m_pImages.Count;
			}
		}

		public float PercentUsed
		{
			get
			{
				return m_fPercentUsed;
			}

			set
			{
				m_fPercentUsed = value;
			}
		}

		public string BaseFolder
		{
			get
			{
				return m_cBaseFolder;
			}

			set
			{
				m_cBaseFolder = value;
			}
		}

		public string Filename
		{
			get
			{
				return m_cFilename;
			}

			set
			{
				m_cFilename = value;
			}
		}

		public Vector2 Size
		{
			get
			{
				return m_vSize;
			}

			set
			{
				m_vSize = value;
			}
		}

		public List<Atlas_Image> Images
		{
			get
			{
				return m_pImages;
			}
		}

		/*==========================================================================================================
	FUNCTION:		Atlas_Sheet::LoadTextureSheet
	PURPOSE:		Load the texture for this sheet
	INPUT:		
	OUTPUT:		
==========================================================================================================*/
		public void LoadTextureSheet()
		{
			// Resources.Load expects a path without extension. This rewrites Filename itself, so
			// "Sheet.png" is stored as "Sheet" from then on.
			Filename = Filename.Replace(".png", string.Empty);
			// The base folder is joined with no separator, so a non-empty folder must end with
			// '/'.
			string path = "" + m_cBaseFolder + Filename;
			m_pTexture = Resources.Load(path) as Texture2D;

			// A failed load only logs. SheetLoaded keeps its previous value and the texture stays
			// null.
			if (m_pTexture != null)
			{
				SheetLoaded = true;
			}
			else
			{
				Debug.Log("Sprite Sheet is null: " + path);
			}
		}

		/*==========================================================================================================
	FUNCTION:		Atlas_Sheet::LoadImages
	PURPOSE:		Load the data from Xml
	INPUT:			_node	- the node to parse
	OUTPUT:		
==========================================================================================================*/
		public void LoadImages(XmlNode _node, string _folderadditon, bool _loadtexture)
		{
			// Must be set before LoadTextureSheet runs below, because that call builds its path
			// from this folder.
			m_cBaseFolder = _folderadditon;

			if (_node.Attributes["Filename"] != null)
			{
				Filename = _node.Attributes["Filename"].InnerText;

				if (_loadtexture)
				{
					LoadTextureSheet();
				}
			}

			if (_node.Attributes["Size"] != null)
			{
				Size = Util.Parse2(_node.Attributes["Size"].InnerText);
			}

			if (Logging.m_pInstance != null)
			{}

			//clear any of its images
			m_pImages.Clear();

			//Check it has children
			for (int i = 0; i < _node.ChildNodes.Count; i++)
			{
				//make new images
				Atlas_Image pImage = new Atlas_Image();

				//Load the images data
				pImage.Load(_node.ChildNodes[i]);
				// The back-reference is set after Load, so it is not available during parsing.
				pImage.Sheet = this;
				//Store images
				m_pImages.Add(pImage);
			}
		}

		/*==========================================================================================================
	FUNCTION:		Atlas_Sheet::Find
	PURPOSE:		Find an image within the this sheet
	INPUT:			hash	- hash to locate
	OUTPUT:		Atlas_Image ptr, null if failed
==========================================================================================================*/
		public Atlas_Image Find(long hash)
		{
			// This is a linear search, and with duplicate hashes the first image in load order
			// wins.
			foreach (Atlas_Image value in m_pImages)
			{
				if (value.HashCode == hash)
				{
					return value;
				}
			}
			return null;
		}

		/*==========================================================================================================
	FUNCTION:		Atlas_Sheet::FindViaName
	PURPOSE:		Find an image within the this sheet via its provided name
	INPUT:			filename	- name
	OUTPUT:		Atlas_Image ptr, null if failed
==========================================================================================================*/
		public Atlas_Image FindViaName(string filename, bool _ignorelengthcheck)
		{
			//go through all the images
			foreach (Atlas_Image value in m_pImages)
			{
				// Case-insensitive substring match. With the length check, an equal length plus
				// containment means the names are equal ignoring case. Without it, the first image
				// whose name contains the text is returned.
				if (value.Filename.IndexOf(filename, System.StringComparison.OrdinalIgnoreCase) != -1)
				{
					if (!_ignorelengthcheck)
					{
						//stops 'human_head' returning 'human_head_hair'
						if (value.Filename.Length == filename.Length)
						{
							return value;
						}
					}
					else
					{
						return value;
					}
				}
			}

			return null;
		}
	}



	/*************************************************************************************************************

							ATLAS MANAGER

**************************************************************************************************************/
	public class CAtlasManager : MonoBehaviour
	{
		public bool m_UpdateOnValidate = false;
	
		public static CAtlasManager Instance;

		/// <summary>
		/// Null until the first Load runs GetFilenames. The index order is sheets in load order,
		/// then images within each sheet.
		/// </summary>
		private List<string> m_Filenames;	//used for autocomplete

		[System.Serializable]
		public class AtlasData
		{
			public int m_TotalSheets;
			public int m_TotalImages;

			/// <summary>
			/// A fresh TextAsset is the default. A null check alone cannot tell whether a real
			/// asset was assigned.
			/// </summary>
			public TextAsset m_AtlasData = new TextAsset();
			public string m_BaseFolder = string.Empty;
		}
		//The container for the atlas image sheets
		public List<AtlasData> m_AtlasData = new List<AtlasData>();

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

		/// <summary>
		/// Every loaded document is kept here and emptied the same way.
		/// </summary>
		private List<DocumentData>	m_Documents = new List<DocumentData>();
		/// <summary>
		/// LoadSheetData (Start, and OnValidate when enabled) empties this list and loads every
		/// sheet again; Load appends.
		/// </summary>
		private List<Atlas_Sheet> m_pSheet = new List<Atlas_Sheet>();

		public List<string> Filenames
		{
			get
			{
				return m_Filenames;
			}
		}

		void Start()
		{
			LoadSheetData();
		}

		// This will be called on Reload, etc.
		void OnValidate()
		{
			if (UpdateOnValidate == true)
			{
				LoadSheetData();
			}
		}

		/*==========================================================================================================
	FUNCTION:		CAtlasManager::GetFilenames
	PURPOSE:		Create a list of the filenames
	INPUT:		
	OUTPUT:	
==========================================================================================================*/
		void GetFilenames()
		{
			if (m_Filenames == null)
			{
				m_Filenames = new List<string>();
			}

			m_Filenames.Clear();

			//check all the sheets
			foreach (Atlas_Sheet _pSheet in m_pSheet)
			{
				for (int h = 0; h < _pSheet.Images.Count; h++)
				{
					m_Filenames.Add(_pSheet.Images[h].Filename);
				}
			}
		}
		
		
		/*==========================================================================================================
	FUNCTION:		CAtlasManager::LoadSheetData
	PURPOSE:		Load Atlas data
				
	INPUT:			none
	OUTPUT:		
==========================================================================================================*/
		private void LoadSheetData()
		{
			// The singleton is reassigned on every load, including loads from OnValidate.
			Instance = this;
			m_Documents.Clear();
			m_pSheet.Clear();
			//Store loading data
			AtlasLoadData _data = new AtlasLoadData();

			//Go through all atlas sheets and load the data for it
			foreach (AtlasData _AtlasData in m_AtlasData)
			{
				if (_AtlasData != null)
				{
					// One AtlasLoadData is reused across entries, so the counters are reset per
					// entry. Otherwise the totals would carry over from the previous atlas.
					_data.m_Error = false;
					_data.m_ImageCount = 0;
					_data.m_SheetCount = 0;

					//load this sheet
					if (_AtlasData.m_AtlasData != null)
					{
						//do loading
						Load(_AtlasData.m_AtlasData.name, _AtlasData.m_BaseFolder, true, ref _data);
						_AtlasData.m_TotalSheets = _data.m_SheetCount;
						_AtlasData.m_TotalImages = _data.m_ImageCount;
					}
				}
			}
		}

		//Data type for loading
		public class AtlasLoadData
		{
			public bool m_Error;
			public int m_SheetCount;
			public int m_ImageCount;
		}

		//Container for Documents
		private class DocumentData
		{
			public XmlDocument m_pDocument;	//pointer
			public XmlNode m_pRoot;		//pointer
		}

		/*==========================================================================================================
	FUNCTION:		CAtlasManager::Load
	PURPOSE:		Load the Xml sheet in
	INPUT:			filename		- name of file
					_loadtextures	- Load textures for sheet
	OUTPUT:		
==========================================================================================================*/
		public void Load(string filename, string _basefolder, bool _loadtextures, ref AtlasLoadData _data)
		{
			//1. Create a XMLDocument
			TextAsset _TextAsset = (TextAsset)Resources.Load(_basefolder + filename, typeof(TextAsset));
			
			// A missing resource returns before GetFilenames, leaving Filenames as it was.
			if (_TextAsset == null)
			{
				Debug.Log("Missing Resource Text File for Atlas Manager: " + filename);
				return;
			}

			MemoryStream _pStream = new MemoryStream(_TextAsset.bytes);

			XmlTextReader _pReader = new XmlTextReader(_pStream);
			// With no resolver, DTDs and external entities referenced by the XML are not fetched.
			_pReader.XmlResolver = null;
			DocumentData _pData = new DocumentData();
			_pData.m_pDocument = new XmlDocument();
			_pData.m_pDocument.Load(_pReader);
			m_Documents.Add(_pData);
			
			//2. Load Settings Header
			_pData.m_pRoot = _pData.m_pDocument.SelectSingleNode("Settings");
			
			//Check root is fine
			if (_pData.m_pRoot != null)
			{
				//Load Atlas headers
				XmlNode pAtlas = _pData.m_pRoot.ChildNodes[0];

				//Check Atlas is valid
				if (pAtlas != null)
				{
					//Store amount of sheet nodes
					int iAmountOfNodes = int.Parse(pAtlas.Attributes["Count"].InnerText);
					_data.m_SheetCount = iAmountOfNodes;

					//3. Go through each group of sprites
					for (int h = 0; h < iAmountOfNodes; h++)
					{
						//New Sheet
						Atlas_Sheet pSheet = new Atlas_Sheet();
						pSheet.LoadImages(pAtlas.ChildNodes[h], _basefolder, _loadtextures);
						m_pSheet.Add(pSheet);
						// The image count adds up across all sheets of this file only.
						_data.m_ImageCount += pSheet.ImageCount;
					}
				}
			}

			//update the atlas lists
			GetFilenames();
		}

		/*==========================================================================================================
	FUNCTION:		CAtlasManager::ForceSheetLoad
	PURPOSE:		Force the full loading of a sheet
	INPUT:		_id - index of the sheet in the list
	OUTPUT:		
==========================================================================================================*/
		public void ForceSheetLoad(int _id)
		{
			//Force the sheet to load its textures
			m_pSheet[_id].LoadTextureSheet();
		}

		/*==========================================================================================================
	FUNCTION:		CAtlasManager::Image
	PURPOSE:		Find an image
	INPUT:			filename		- name of file
					_ignorelengthcheck
	OUTPUT:	Atlas_Image
==========================================================================================================*/
		public Atlas_Image Image(string filename, bool _ignorelengthcheck)
		{
			Atlas_Image pImage = null;
			// Sheets are searched in load order, and the first sheet holding a match wins even if
			// later sheets also match.
			foreach (Atlas_Sheet pSheet in m_pSheet)
			{
				//find image within sheet
				pImage = pSheet.FindViaName(filename, _ignorelengthcheck);

				//if image found
				if (pImage != null)
				{
					//return image to caller
					return pImage;
				}
			}
			return null;
		}
	}
}
