/*
 * Loads layer layouts exported from layered images as XML text assets and rebuilds them in the
 * scene as quads drawn from the atlas manager. LoadPSDData runs on Start, and on every inspector
 * change when enabled, and parses each configured file. ReadPSDData takes the sheet size and layer
 * count, and ReadLayerData walks nested groups recursively, collecting group paths into m_Groups
 * and layers into m_Items. BuildGroupObjects then turns the paths into a GameObject hierarchy
 * under a "PSD" root, BuildLayers creates a quad per layer with one material per atlas texture,
 * and ReparentGroups moves named objects last. The lookup and toggle methods search m_Items by
 * group path and file name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

namespace fenrolio
{
    /// <summary>
    /// Expects the scene to hold an active object named "UIQuadBatcher" plus the quad and atlas
    /// managers; BuildGroupObjects parents to that object by name, and BuildLayers builds nothing
    /// without the managers.
    /// </summary>
    public class CPSDViewer: MonoBehaviour
    { 
        #region MainClass

        #region Variables Properties

        /// <summary>
        /// Wraps the serialized m_UpdateOnValidate field; when true, every inspector edit reparses
        /// all files and rebuilds every group object and quad through OnValidate.
        /// </summary>
        public bool UpdateOnValidate
        {
            get { return m_UpdateOnValidate; }
            set { m_UpdateOnValidate = value; }
        }

        /// <summary>
        /// Root "PSD" object under which every group object is created; BuildGroupObjects replaces
        /// it on each load, and GetGroup starts its walk from it.
        /// </summary>
        private GameObject m_PSDRoot;
        public bool m_UpdateOnValidate = false;

        /// <summary>
        /// Assigned at the start of every LoadPSDData, so with several viewers Instance returns
        /// whichever one loaded most recently.
        /// </summary>
        private static CPSDViewer m_Instance;

        public static CPSDViewer Instance
        {
            get { return m_Instance; }
        }

        /// <summary>
        /// One exported layout to load. AtlasData's asset name, prefixed by BaseFolder, is the
        /// Resources path of the XML text, so BaseFolder needs its own trailing slash: "UI/" +
        /// "menu" gives "UI/menu".
        /// </summary>
        [Serializable]
        public class CPSDDataFile
        {
            public string m_Name = string.Empty;
            public TextAsset m_AtlasData = new TextAsset();
            public string m_BaseFolder = string.Empty;

            /// <summary>
            /// Set from the Count attribute of the Data/Layers node.
            /// </summary>
            private int m_TotalLayers;

            /// <summary>
            /// Set from the Width and Height attributes of the Data/Sheet node; stays zero if no
            /// Sheet node is present.
            /// </summary>
            private Vector2 m_PSDSize     = Vector2.zero;
            /// <summary>
            /// Used as a stack of group names while ReadLayerData recurses: a name is pushed on
            /// entering a GroupStart and popped on leaving it, so the list is empty again once a
            /// file has been parsed.
            /// </summary>
            private List<string> m_Groups = new List<string>();


            public string Name
            {
                get { return m_Name; }
                set { m_Name = value; }
            }

            public TextAsset AtlasData
            {
                get { return m_AtlasData; }
                set { m_AtlasData = value; }
            }

            public string BaseFolder
            {
                get { return m_BaseFolder; }
                set { m_BaseFolder = value; }
            }

            public int TotalLayers
            {
                get { return m_TotalLayers; }
                set { m_TotalLayers = value; }
            }

            public Vector2 PSDSize
            {
                get { return m_PSDSize; }
                set { m_PSDSize = value; }
            }

            public List<string> Groups
            {
                get { return m_Groups; }
                set { m_Groups = value; }
            }
        }

        /// <summary>
        /// Files configured in the inspector; entries without AtlasData are skipped at load.
        /// </summary>
        public List<CPSDDataFile> m_PSDData = new List<CPSDDataFile>();

        /// <summary>
        /// Full slash-joined path of every group read from all files, such as "Menu/Buttons", in
        /// the order the groups open; cleared on each load.
        /// </summary>
        public List<string> m_Groups = new List<string>();

        /// <summary>
        /// Group objects created by BuildGroupObjects, kept so the next build or OnDestroy can
        /// remove them.
        /// </summary>
        private List<GameObject> m_GameObjectGroup = new List<GameObject>();

        /// <summary>
        /// Applied after the layers are built; each entry moves the object found by the name Child
        /// under the object found by the name NewParent.
        /// </summary>
        public List<CReparent>      m_ReparentGroups = new List<CReparent>();

        [Serializable]
        public class CReparent
        {
            public string m_Child = string.Empty;
            public string m_NewParent = string.Empty;

            public string Child
            {
                get { return m_Child; }
                set { m_Child = value; }
            }
            public string NewParent
            {
                get { return m_NewParent; }
                set { m_NewParent = value; }
            }
        }

        /// <summary>
        /// One parsed layer. Group is its slash-joined group path, empty at top level, and Filename
        /// is the layer name plus ".png". Position and Size come from the X, Y, Width and Height
        /// attributes, and Quad is the quad built for the layer, which stays null if no image is
        /// found.
        /// </summary>
        public class CLayerItem
        {
            private UIQuadObject m_Quad;

            private string m_Group      = string.Empty;
            private string m_Filename   = string.Empty;
            private string m_ActualFilename = string.Empty; // in the instance a file doesnt have a atlas name we want, we will use the actual filename

            /// <summary>
            /// When non-empty, BuildLayers asks the atlas for this name instead of the group path
            /// and file name.
            /// </summary>
            private string m_Reference  = string.Empty;

            private Vector2 m_Position  = Vector2.zero;
            private Vector2 m_Size      = Vector2.zero;

            private float m_Opacity     = 1.0f;

            public string Group
            {
                get{ return m_Group;}
                set{ m_Group = value;}
            }

            public string Filename
            {
                get { return m_Filename; }
                set { m_Filename = value; }
            }

            public string ActualFilename
            {
                get { return m_ActualFilename; }
                set { m_ActualFilename = value; }
            }

            public string Reference
            {
                get{ return m_Reference;}
                set{ m_Reference = value;}
            }

            public Vector2 Position
            {
                get { return m_Position; }
                set { m_Position = value; }
            }

            public Vector2 Size
            {
                get { return m_Size; }
                set { m_Size = value; }
            }

            public float Opacity
            {
                get { return m_Opacity; }
                set { m_Opacity = value; }
            }

            public UIQuadObject Quad
            {
                get { return m_Quad; }
                set { m_Quad = value; }
            }
        }

        /// <summary>
        /// All layers from all loaded files in document order; this order sets the z value each
        /// quad receives in BuildLayers.
        /// </summary>
        private List<CLayerItem> m_Items = new List<CLayerItem>();

        /// <summary>
        /// Pairs an atlas texture name with the material made for it, so quads cut from the same
        /// texture share one material.
        /// </summary>
        private class CMaterial
        {
            private Material m_MaterialPtr;
            private string m_Name = string.Empty;

            public string Name
            {
                get { return m_Name; }
                set { m_Name = value; }
            }

            public Material MaterialPtr
            {
                get { return m_MaterialPtr; }
                set { m_MaterialPtr = value; }
            }
        }

        /// <summary>
        /// Materials BuildLayers made for atlas images; OnDestroy destroys them.
        /// </summary>
        private List<CMaterial> m_MaterialList = new List<CMaterial>();

        #endregion

        private void Start()
        {
            LoadPSDData();
        }

        /// <summary>
        /// Each reload first returns all current quads to the manager and destroys the group
        /// objects, so toggling this in the editor does not pile up duplicates.
        /// </summary>
        private void OnValidate()
        {
            if(UpdateOnValidate)
                LoadPSDData();
        }

        /// <summary>
        /// Returns the quads to the quad manager first, while the items still reference them, then
        /// drops the parsed data and group objects, and finally destroys the atlas materials.
        /// </summary>
        void OnDestroy()
        {
            ClearItemData();
            DeletePSDData();
            DeleteMaterials();
        }

        /// <summary>
        /// DestroyImmediate removes the group objects at once instead of at the end of the frame.
        /// </summary>
        void DeletePSDData()
        {
            foreach(CPSDDataFile data in m_PSDData)
            {
                data.Groups.Clear();
                data.m_AtlasData = null;
            }
            m_PSDData.Clear();

            foreach(GameObject obj in m_GameObjectGroup)
            {
                DestroyImmediate(obj);
            }
            m_GameObjectGroup = null;
        }

        /// <summary>
        /// Hands each built quad to UIQuadManager.Delete and unlinks it from its item; if the
        /// manager no longer exists, the items are only dropped from the list.
        /// </summary>
        void ClearItemData()
        {
            if(m_Items.Count > 0)
            {
                foreach(CLayerItem _item in m_Items)
                {
                    if(UIQuadManager.Instance != null)
                    {
                        if(_item.Quad != null)
                        {
                            UIQuadManager.Instance.Delete(_item.Quad);
                            _item.Quad = null;
                        }
                    }
                }
            }
            m_Items.Clear();
        }

        /// <summary>
        /// m_Groups lists every parent path before its children, because ReadLayerData adds a group
        /// before recursing into it. For "A/B/C", A and B are found and C is created under B. If a
        /// segment is missing, the walk stops and the last segment is created under the deepest
        /// match; a group that exists there already is not made again.
        /// </summary>
        private void BuildGroupObjects()
        {
            GameObject _parent;

            // Destroying the old root also takes any objects still beneath it; a fresh root is
            // then made for this build.
            foreach(GameObject obj in m_GameObjectGroup)
            {
                DestroyImmediate(obj);
            }
            m_GameObjectGroup.Clear();
            if(m_PSDRoot != null)
                DestroyImmediate(m_PSDRoot);

            m_PSDRoot = new GameObject();
            m_PSDRoot.name = "PSD";
            // GameObject.Find returns null when no active "UIQuadBatcher" exists, and reading
            // .transform then throws, so that object must be present before loading.
            m_PSDRoot.transform.parent = GameObject.Find("UIQuadBatcher").transform;

            _parent = m_PSDRoot;

            foreach(string _group in m_Groups)
            {
                _parent = m_PSDRoot;

                string[] _groups = _group.Split('/');

                // Only the parent segments are walked. Transform.Find with a plain name searches
                // direct children only, so each step goes exactly one level down.
                for(int i = 0; i < _groups.Length - 1; i++)
                {
                    if(_parent.transform.Find(_groups[i]) == null)
                        break;
                    _parent = _parent.transform.Find(_groups[i]).gameObject;
                }

                if(_parent.transform.Find(_groups[_groups.Length-1]) != null)
                    continue;

                GameObject _groupObject     = new GameObject();
                _groupObject.name           = _groups[_groups.Length-1];
                _groupObject.transform.parent= _parent.transform;

                m_GameObjectGroup.Add(_groupObject);
            }
        }

        /// <summary>
        /// Walks from the PSD root one path segment at a time: "Menu/Buttons" finds Menu under the
        /// root, then Buttons under Menu. Every segment must exist, because a failed Find yields
        /// null before .gameObject is read.
        /// </summary>
        public GameObject GetGroup(string _group)
        {
            GameObject _parent = m_PSDRoot;

            string[] _groups = _group.Split('/');

            for(int i = 0; i < _groups.Length; i++)
                _parent = _parent.transform.Find(_groups[i]).gameObject;

            return _parent;
        }

        /// <summary>
        /// IndexOf combined with the equal-length check compares whole paths case-insensitively:
        /// "menu/buttons" matches "Menu/Buttons", but "Buttons" fails because the lengths differ.
        /// Subgroups are not affected, and hiding sets alpha to 0 without deactivating anything.
        /// Each matching item needs a built Quad.
        /// </summary>
        public void EnableGroup(string _group, bool _enable)
        {
            foreach(CLayerItem _item in m_Items)
            {
                if(_item.Group.IndexOf(_group, StringComparison.OrdinalIgnoreCase) == -1)
                    continue;

                if(_item.Group.Length != _group.Length)
                    continue;

                if(!_enable)
                    _item.Quad.Alpha = 0.0f;
                else
                    _item.Quad.Alpha = 1.0f;
            }
        }

        /// <summary>
        /// Uses the same whole-string matching as EnableGroup on both the group path and the file
        /// name. The file name includes the ".png" that ReadLayerData appended, as in ("Menu",
        /// "Play.png"). Every match is changed, not only the first.
        /// </summary>
        public void EnableLayer(string _group, string _filename, bool _enable)
        {
            foreach(CLayerItem _item in m_Items)
            {
                if(_item.Group.IndexOf(_group, StringComparison.OrdinalIgnoreCase) == -1)
                    continue;

                if(_item.Group.Length != _group.Length)
                    continue;

                if(_item.Filename.IndexOf(_filename, StringComparison.OrdinalIgnoreCase) == -1)
                    continue;

                if(_item.Filename.Length != _filename.Length)
                    continue;
                
                if(!_enable)
                    _item.Quad.Alpha = 0.0f;
                else
                    _item.Quad.Alpha = 1.0f;
            }
        }

        /// <summary>
        /// Returns the first item whose group path and file name both match as whole strings,
        /// ignoring case, or null if none does. Top-level layers have an empty group path, so pass
        /// string.Empty for them.
        /// </summary>
        public CLayerItem GetLayer(string _group, string _filename)
        {
            foreach(CLayerItem _item in m_Items)
            {
                if(_item.Group.IndexOf(_group, StringComparison.OrdinalIgnoreCase) == -1)
                    continue;

                if(_item.Group.Length != _group.Length)
                    continue;

                if(_item.Filename.IndexOf(_filename, StringComparison.OrdinalIgnoreCase) == -1)
                    continue;

                if(_item.Filename.Length != _filename.Length)
                    continue;

                return _item;
            }

            return null;
        }

        private void LoadPSDData()
        {   
            m_Instance = this;
            // Groups and items are rebuilt from scratch on each load, so results of earlier loads
            // never mix in.
            m_Groups.Clear();
            ClearItemData();

            foreach(CPSDDataFile _psdfile in m_PSDData)
            {
                if(_psdfile.AtlasData == null) continue;

                // The text is read through Resources, so it must sit in a Resources folder at
                // BaseFolder plus the asset's name; the AtlasData reference supplies only that
                // name.
                TextAsset _data = (TextAsset) Resources.Load((_psdfile.BaseFolder+_psdfile.AtlasData.name), typeof(TextAsset));
                if(_data == null)
                {
                    Debug.Log ("Missing Resource Text File for Atlas Manager: " + _psdfile.AtlasData.name);
                    // A missing resource stops the whole load. Later files are not read, and no
                    // groups, layers or reparenting are built, while m_Groups and m_Items keep
                    // what earlier files added.
                    return;
                }

                Stream xmlstream = new MemoryStream(_data.bytes);
                XmlTextReader _data_reader = new XmlTextReader (xmlstream);
                // With no resolver, external DTD or entity references in the text are not fetched.
                _data_reader.XmlResolver = null;
                XmlDocument _data_document = new XmlDocument();

                _data_document.Load(_data_reader);

                // Expected layout: a Root element holding a Data node with Sheet and Layers
                // children, and a LayerData node holding nested GroupStart and Layer elements.
                // Without Root, the file contributes nothing.
                XmlNode rootnode = _data_document.SelectSingleNode("Root");
                XmlNode datanode;
                XmlNode layernode;
                if(rootnode != null)
                {
                    datanode = rootnode.SelectSingleNode("Data");
                    ReadPSDData(_psdfile, datanode);

                    layernode = rootnode.SelectSingleNode("LayerData");
                    ReadLayerData(_psdfile, layernode);
                }

                _data_reader.Close();
                xmlstream.Close();
            }

            // Group objects are built before the layers and the reparenting, and even when no
            // layers were read, so reparent entries can name group objects.
            BuildGroupObjects();

            if(m_Items.Count > 0)
                BuildLayers();

            if(m_ReparentGroups.Count > 0)
                ReparentGroups();
        }

        /// <summary>
        /// GameObject.Find matches active objects by name, or by hierarchy path when the string
        /// contains '/'. Entries where either object is missing are skipped silently, and entries
        /// run in list order, so a later one can move an object an earlier one moved.
        /// </summary>
        private void ReparentGroups()
        {
            GameObject _child = null;
            GameObject _childNewParent = null;

            foreach(CReparent _reparent in m_ReparentGroups)
            {
                _child          = GameObject.Find(_reparent.Child);
                _childNewParent = GameObject.Find(_reparent.NewParent);

                if(_child != null)
                {
                    if(_childNewParent != null)
                        _child.transform.parent = _childNewParent.transform;
                }
            }
        }
            
        /// <summary>
        /// Reads only the direct children of Data: Sheet sets PSDSize from Width and Height, Layers
        /// sets TotalLayers from Count, and other nodes are ignored. int.Parse throws on a missing
        /// or non-integer attribute.
        /// </summary>
        private void ReadPSDData(CPSDDataFile _psdfile , XmlNode _node)
        {
            if(_node == null)
            {
                Debug.Log ("Missing Data Node Within: " + _psdfile.AtlasData.name);
                return;
            }

            Vector2 _size;

            foreach (XmlNode node in _node)
            {
                if(node.Name == "Sheet")
                {
                    _size = Vector2.zero;
                    _size.x       = int.Parse(node.Attributes["Width"].InnerText);
                    _size.y       = int.Parse(node.Attributes["Height"].InnerText);

                    _psdfile.PSDSize = _size;
                }
                else if(node.Name == "Layers")
                {
                    _psdfile.TotalLayers = int.Parse(node.Attributes["Count"].InnerText);
                }
            }
        }

        /// <summary>
        /// A GroupStart element contains its own groups and layers, so it is parsed by calling this
        /// method on that element with the group's name pushed on _psdfile.Groups. Any group or
        /// layer whose name contains "*_" is skipped, and a skipped group takes its whole subtree
        /// with it.
        /// </summary>
        private void ReadLayerData(CPSDDataFile _psdfile , XmlNode _node)
        {
            foreach (XmlNode node in _node)
            {
                if(node.Name == "GroupStart")
                {
                    if(node.Attributes["Name"].InnerText.IndexOf("*_", StringComparison.OrdinalIgnoreCase) == -1)
                    {
                        _psdfile.Groups.Add(node.Attributes["Name"].InnerText);

                        string _group = string.Empty;
                        // Joins the current stack into a full path: stack [Menu, Buttons] gives
                        // "Menu/Buttons/", which becomes "Menu/Buttons" once the last character is
                        // removed.
                        foreach(string _gr in _psdfile.Groups)
                        {
                            _group = _group + _gr + "/";
                        }
                        
                        _group = _group.Remove(_group.Length - 1);
                        m_Groups.Add(_group);

                        ReadLayerData(_psdfile, node);

                        // Pops after the recursion, so sibling groups start again from the same
                        // parent path.
                        _psdfile.Groups.RemoveAt(_psdfile.Groups.Count-1);
                    }
                }
                else if(node.Name == "Layer")
                {
                    if(node.Attributes["Name"].InnerText.IndexOf("*_", StringComparison.OrdinalIgnoreCase) > -1) continue;
                    
                    CLayerItem _layer = new CLayerItem();

                    // ".png" is appended here, so any lookup by file name must include the
                    // extension.
                    _layer.Filename = node.Attributes["Name"].InnerText + ".png";

                    if(node.Attributes["reference"] != null)
                       _layer.Reference = node.Attributes["reference"].InnerText;

                     if(node.Attributes["Filename"] != null)
                        _layer.ActualFilename = node.Attributes["Filename"].InnerText;

                    // Opacity is parsed as an integer before it is stored as a float, so a value
                    // such as "0.5" makes int.Parse throw.
                    _layer.Opacity          = int.Parse(node.Attributes["Opacity"].InnerText);

                    Vector2 _pos = Vector2.zero;
                    _pos.x       = int.Parse(node.Attributes["X"].InnerText);
                    _pos.y       = int.Parse(node.Attributes["Y"].InnerText);
                    _layer.Position = _pos;

                    Vector2 _size = Vector2.zero;
                    _size.x       = int.Parse(node.Attributes["Width"].InnerText);
                    _size.y       = int.Parse(node.Attributes["Height"].InnerText);
                    _layer.Size = _size;

                    // The group path is built with a trailing slash, which is stripped here.
                    foreach(string _gr in _psdfile.Groups)
                    {
                        _layer.Group = _layer.Group + _gr + "/";
                    }
                    // At top level the stack is empty and Group stays "", which this length check
                    // leaves untouched.
                    if(_layer.Group.Length >= 2)
                        _layer.Group = _layer.Group.Remove(_layer.Group.Length - 1);

                    m_Items.Add(_layer);
                }
            }

        }

        private void BuildLayers()
        {
            // Both managers must exist, or the method returns before building anything and every
            // item keeps a null quad.
            if(UIQuadManager.Instance == null)
            {
                Debug.Log ("Quad Manager Does Not Exist");
                return;
            }

            if(CAtlasManager.Instance == null)
            {
                Debug.Log ("Atlas Manager Does Not Exist");
                return;
            }

            Atlas_Image  _image;
            // Starts at 0 and rises by 1 per item, including items that get no quad, so the z
            // passed to BuildQuad follows m_Items order.
            float        _zPosition = 0.0f;
            string       _filename = string.Empty;

            for(int i = 0 ; i < m_Items.Count; i++)
            {
                // Removes a trailing slash, should one be left.
                if(m_Items[i].Group.Length >= 2)
                {
                    if(m_Items[i].Group[m_Items[i].Group.Length-1] == '/')
                        m_Items[i].Group = m_Items[i].Group.Remove(m_Items[i].Group.Length-1);
                }

                // The lookup name is the group path plus the file name, such as "Menu/Play.png". A
                // top-level layer gives "/Play.png", and its leading slash is removed next.
                _filename =  m_Items[i].Group + "/" + m_Items[i].Filename;
            
                if(_filename[0] == '/')
                    _filename = _filename.Remove(0,1);
                    
                bool _reference = false;
                // A non-empty Reference replaces the path entirely and is passed with the
                // reference flag set.
                if(m_Items[i].Reference.Length > 0)
                {
                    _filename = m_Items[i].Reference;
                    _reference = true;
                }

                _image     = CAtlasManager.Instance.Image(_filename, _reference);
                if(_image == null)
                {
                    // The fallback name appends the layer position: group "Menu", file "Play.png"
                    // at X 120, Y 40 gives "Menu/Play-120-40.png".
                    _filename =  m_Items[i].Group + "/" + m_Items[i].Filename;
                    _filename = _filename.Replace(".png",string.Empty);
                    _filename = _filename + "-" + ((int)m_Items[i].Position.x).ToString() + "-" + ((int)m_Items[i].Position.y).ToString() + ".png";

                    if(_filename[0] == '/')
                        _filename = _filename.Remove(0,1);

                    // attempt to find it 
                    _image = CAtlasManager.Instance.Image(_filename, false);
                }

                if(_image != null)
                {
                    Material _material = null;
                    
                    // One material per atlas texture name. The first image from a texture creates
                    // it with the Custom/UIShader shader, and later images reuse it through
                    // FindMaterial.
                    CMaterial _matches = FindMaterial(_image.Sheet.TexturePtr.name);
                    if(_matches == null)
                    {
                        CMaterial _cmat = new CMaterial();
                        _cmat.Name = _image.Sheet.TexturePtr.name;
                        _cmat.MaterialPtr = new Material(Shader.Find("Custom/UIShader"));
                        m_MaterialList.Add(_cmat);
                        _material = _cmat.MaterialPtr;
                    }
                    else
                    {
                        _material = _matches.MaterialPtr;
                    }

                    m_Items[i].Quad = Util.BuildQuad(m_Items[i].Filename, _material, _image, _zPosition);
                    // The quad origin is set to its centre, so its position is the layer's X and Y
                    // plus half its size: X 100, Y 50 at 40 x 20 gives (120, 60).
                    m_Items[i].Quad.Position = m_Items[i].Position + m_Items[i].Size / 2.0f;
                    m_Items[i].Quad.Origin   = enums._ORIGIN.Center;

                    // The size is overridden only when the atlas image's trimmed size differs from
                    // the layer's size.
                    if(_image.TrimSize != m_Items[i].Size)
                        m_Items[i].Quad.Size = m_Items[i].Size;
                }
                else
                {
                    // Without an atlas image, a layer that names an actual file loads that texture
                    // from Resources with a material of its own; otherwise the item keeps no quad.
                    if(m_Items[i].ActualFilename.Length > 0)
                    {
                        Material _mat = new Material(Shader.Find("Custom/UIShader"));
                        m_Items[i].Quad = Util.BuildQuad(m_Items[i].Filename, _mat, (Texture2D) Resources.Load(m_Items[i].ActualFilename), _zPosition);
                        if(m_Items[i].Quad != null)
                        {
                            m_Items[i].Quad.Position = m_Items[i].Position + m_Items[i].Size / 2.0f;
                            m_Items[i].Quad.Origin   = enums._ORIGIN.Center;
                            m_Items[i].Quad.Size = m_Items[i].Size;
                        }
                    }
                }

                _zPosition += 1.0f;
            }
            UIQuadManager.Instance.ForceUpdate();
        }

        /// <summary>
        /// Case-insensitive match of the whole stored name.
        /// </summary>
        private CMaterial FindMaterial(string _name)
        {
            foreach(CMaterial _mat in m_MaterialList)
            {
                if(_mat.Name.IndexOf(_name, StringComparison.OrdinalIgnoreCase) > -1 && _mat.Name.Length == _name.Length)
                    return _mat;
            }

            return null;

        }

        /// <summary>
        /// Destroys every material held in m_MaterialList, which are the atlas materials
        /// BuildLayers created.
        /// </summary>
        private void DeleteMaterials()
        {
            foreach(CMaterial _mat in m_MaterialList)
            {
                Destroy(_mat.MaterialPtr);
            }
        }

        #endregion
    }
}
