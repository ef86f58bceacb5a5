/*
 * Draws a text string as one textured quad per character, using glyph metrics read from an XML
 * resource and a font image loaded from a path derived from that resource name. InitialiseFromXml
 * fills LetterData, or Reference shares another font's glyph list, material and settings. Text,
 * SetPosition, SetScale and SetDetails then feed ProcessString, which lays the letters out along
 * Direction with alignment, padding and '|' line breaks, and collects the quads in
 * m_StringGraphics. When Dirty is set, the old quads are deleted and new ones built; otherwise the
 * existing quads are only moved. ProcessString then hides letters outside TrimArea and copies the
 * quads into a QuadBatch created on first use. Hide and Show toggle that batch, and Destroy
 * releases it.
 */
using System;
using System.IO;
using System.Xml;
using UnityEngine;

using System.Collections.Generic;
using fenrolio;


//----------------------------------------------------------------
//
public class CLargeBitmapFont : Baseitem
{
    //
    private Texture2D m_FontTexture = null;
    //
    private float m_Padding = 0;
    /// <summary>
    /// Recomputed from zero by StringWidth on every ProcessString pass, and is the width the
    /// alignment shift is based on.
    /// </summary>
    private float m_PixelStringWidth = 0;
    /// <summary>
    /// Used as the z coordinate of every letter quad and passed to BuildQuad. Its property setter
    /// marks the text dirty, so the next pass rebuilds all quads.
    /// </summary>
    private float m_ZOverride = 0f;
    //
    private _Alignment m_Alignment = _Alignment.LEFT;
    //
    private Transform m_Parent = null;
    //
    private CQuadBatch m_Batch = null;
    //
    private bool m_Flipped = false;
    //
    Material m_Material = null;


    /// <summary>
    /// Read by StringWidth: LEFT keeps the start x, CENTER moves it left by half the measured
    /// width, RIGHT by the full width.
    /// </summary>
    public enum _Alignment
    {
        LEFT,
        CENTER,
        RIGHT
    };



    //  Class to hold the character layout data
    public class CharacterData
    {
        //
        private int m_SheetWidth = 0;
        /// <summary>
        /// InitialiseFromXml fills the sheet size and glyph count from the imagewidth, imageheight
        /// and count attributes of the details node.
        /// </summary>
        private int m_SheetHeight = 0;
        private int m_Amount = 0;
        //
        private string m_UsableCharacters = string.Empty;
        //
        public CharacterData() { }
        //
        //
        public string UsableCharacters
        {
            get { return m_UsableCharacters; }
            set { m_UsableCharacters = value; }
        }
        //
        public int SheetWidth
        {
            get { return m_SheetWidth; }
            set { m_SheetWidth = value; }
        }
        //
        public int SheetHeight
        {
            get { return m_SheetHeight; }
            set { m_SheetHeight = value; }
        }
        //
        public int Amount
        {
            get { return m_Amount; }
            set { m_Amount = value; }
        }
    };

    /// <summary>
    /// Reference assigns another font's instance here, so two fonts can share one CharacterData
    /// object.
    /// </summary>
    private CharacterData m_Data = new CharacterData();
    //
    public CharacterData Data
    {
        get { return m_Data; }
        set { m_Data = value; }
    }

    //
    public Texture2D FontTexture
    {
        // Stays null when the font image resource cannot be loaded, and then null is passed on to
        // BuildQuad.
        get { return m_FontTexture; }
    }

    //
    public class Letter
    {
        //
        private UIQuadObject m_Graphic = null;
        //
        private float m_Top = 0;
        /// <summary>
        /// The four edges are texture coordinates passed to SetUV. InitialiseFromXml stores top and
        /// bottom as 1 minus the file value, flipping the vertical axis.
        /// </summary>
        private float m_Bottom = 0;
        private float m_Left = 0;
        private float m_Right = 0;
        //
        private int m_Code = -1;
        //
        private Vector2 m_Offset = new Vector2(0, 0);
        //
        private Vector2 m_Size = new Vector2(0, 0);
        //
        private float m_Scale = 1f;
        //
        private Vector3[] m_SingleVerts = new Vector3[4];
        /// <summary>
        /// Sized for one quad: four corners and six indices, which make two triangles.
        /// </summary>
        private Vector2[] m_SingleUVs = new Vector2[4];
        private Color[] m_VertColours = new Color[4];
        private int[] m_SingleTris = new int[6];

        //
        public Letter() { }
        //
        public int Code
        {
            // FindLetter compares this with a char value, so the default of -1 matches no
            // character.
            get { return m_Code; }
            set { m_Code = value; }
        }
        //
        public Vector2 Offset
        {
            // Only the y component is ever set, from the optional offset attribute.
            get { return m_Offset; }
            set { m_Offset = value; }
        }
        //
        public Vector2 Size
        {
            // Glyph size in pixels from the size attribute. Its x drives letter advance whenever
            // DefaultLetterWidth is -1.
            get { return m_Size; }
            set { m_Size = value; }
        }
        //
        public UIQuadObject Graphic
        {
            get { return m_Graphic; }
            set { m_Graphic = value; }
        }
        //
        public float Scale
        {
            // Multiplies Size.x when ProcessString sizes and advances a letter. It defaults to 1
            // and is not changed by the loader.
            get { return m_Scale; }
            set { m_Scale = value; }
        }
        //
        public Vector3[] SingleVerts
        {
            get { return m_SingleVerts; }
        }
        //
        public Vector2[] SingleUVs
        {
            get { return m_SingleUVs; }
        }
        //
        public Color[] VertColours
        {
            get { return m_VertColours; }
        }
        //
        public int[] SingleTris
        {
            get { return m_SingleTris; }
        }
        //
        public float Top
        {
            get { return m_Top; }
            set { m_Top = value; }
        }
        //
        public float Bottom
        {
            get { return m_Bottom; }
            set { m_Bottom = value; }
        }
        //
        public float Left
        {
            get { return m_Left; }
            set { m_Left = value; }
        }
        //
        public float Right
        {
            get { return m_Right; }
            set { m_Right = value; }
        }
    };
    //
    private string m_Text = string.Empty;
    /// <summary>
    /// -1 means each glyph uses its own width. Any other value is used as the width of every letter
    /// in measuring and layout.
    /// </summary>
    private float m_Width = -1;
    /// <summary>
    /// Used as the vertical step when a '|' starts a new line.
    /// </summary>
    private float m_Height = 32;
    public string TextString
    {
        get { return m_Text; }
        set { m_Text = value; }
    }
    public float DefaultLetterWidth
    {
        get { return m_Width; }
        set { m_Width = value; }
    }


    public float DefaultLetterHeight
    {
        get { return m_Height; }
        set { m_Height = value; }
    }
    //
    public float Padding
    {
        get { return m_Padding; }
        set { m_Padding = value; }
    }
    //
    public float PixelStringWidth
    {
        get { return m_PixelStringWidth; }
        set { m_PixelStringWidth = value; }
    }
    //
    public float ZOverride
    {
        get { return m_ZOverride; }
        // Setting this forces a full rebuild on the next ProcessString, because the z of existing
        // quads is only written when they are built or moved.
        set { m_ZOverride = value; Dirty = true; }
    }
    //
    private Vector3 m_Direction = new Vector3(1f, 0f, 0f);
    /// <summary>
    /// Each advance is multiplied by Direction.x and Direction.y, so (0,1,0) lays text out
    /// vertically. Both parts are scaled by SizeScale.x.
    /// </summary>
    public Vector3 Direction
    {
        get { return m_Direction; }
        set { m_Direction = value; }
    }
    //
    private Vector2 m_SizeScale = Vector2.one;
    public Vector2 SizeScale
    {
        get { return m_SizeScale; }
        set { m_SizeScale = value; }
    }
    //
    public _Alignment Alignment
    {
        get { return m_Alignment; }
        set { m_Alignment = value; }
    }
    //
    private enums._ORIGIN m_LetterOrigin = enums._ORIGIN.Center;
    public enums._ORIGIN LetterOrigin
    {
        get { return m_LetterOrigin; }
        set { m_LetterOrigin = value; }
    }
    //
    private Rect m_TrimArea = new Rect(0, 0, 0, 0);
    /// <summary>
    /// A width and height of zero turn clipping off in CheckRenderArea.
    /// </summary>
    public Rect TrimArea
    {
        get { return m_TrimArea; }
        set { m_TrimArea = value; }
    }
    //
    public bool Flipped
    {
        get { return m_Flipped; }
        set { m_Flipped = value; }
    }
    //
    private List<Letter> m_pUVData = new List<Letter>();
    /// <summary>
    /// The setter lets Reference hand the same list object to another font, so the fonts share
    /// glyph data.
    /// </summary>
    public List<Letter> LetterData
    {
        get { return m_pUVData; }
        set { m_pUVData = value; }
    }
    //
    public Material MaterialPtr
    {
        get { return m_Material; }
        set { m_Material = value; }
    }
    //
    private List<Letter> m_StringGraphics = new List<Letter>();


    //-----------------------------------------------------
    //  Functions to be called that can create a amount of UI Quads for font rendering
    //-----------------------------------------------------
    //
    public void InitialiseFromXml(string _resource)
    {

        //
        m_Material = new Material(Shader.Find("Custom/UIShader"));

        TextAsset _asset = (TextAsset)Resources.Load(_resource, typeof(TextAsset));

        MemoryStream _memStream = new MemoryStream(_asset.bytes);
        XmlTextReader _xTxtReader = new XmlTextReader(_memStream);
        // With no resolver, the reader and the document fetch no external DTDs or entities while
        // parsing.
        _xTxtReader.XmlResolver = null;

        XmlDocument _doc = new XmlDocument();
        _doc.XmlResolver = null;
        _doc.Load(_xTxtReader);

        //
        XmlNode _root = _doc.SelectSingleNode("root");

        string _texturePath = _resource;
        // Replaces every occurrence of "fontdata" in the path, so "Fonts/title_fontdata" looks for
        // the texture "Fonts/title_fontImage".
        _texturePath = _texturePath.Replace("fontdata", "fontImage");
        //
        // retrieve the underlying image of the font
        // we're stripping the fontdata modifier
        m_FontTexture = Resources.Load(_texturePath, typeof(Texture2D)) as Texture2D;

        //
        if (m_FontTexture != null)
        {
            //
            m_Material.SetTexture("_MainTex", FontTexture);
        }
        else
        {
            // A missing image is not fatal: the material keeps no texture, and the message is
            // written only when Game.Instance.Log is set.
            if (Game.Instance.Log != null)
                Debug.Log("Missing Font Graphic: " + _resource);
        }

        //
        XmlNode _detailNode = _root.SelectSingleNode("details");

        //
        Data.Amount = int.Parse(_detailNode.Attributes["count"].InnerText);
        // These attributes must be present and numeric. A missing one causes a null reference, a
        // bad one a FormatException, and loading stops with the reader left open.
        Data.SheetWidth = int.Parse(_detailNode.Attributes["imagewidth"].InnerText);
        Data.SheetHeight = int.Parse(_detailNode.Attributes["imageheight"].InnerText);
        Data.UsableCharacters = _detailNode.Attributes["characters"].InnerText;

        // retrieve the characters node
        XmlNode _charactersNode = _root.SelectSingleNode("characters");

        // loop through all the character nodes
        foreach (XmlNode _node in _charactersNode)
        {
            // One Letter per child of the characters node, kept in file order. The first entry's
            // width is the one used for spaces when DefaultLetterWidth is -1.
            Letter _letter = new Letter();
            //
            _letter.Code = int.Parse(_node.Attributes["ascii"].InnerText);
            //
            _letter.Size = Util.Parse2(_node.Attributes["size"].InnerText);

            //
            if (_node.Attributes["offset"] != null)
            {
                // Only a vertical offset is read, and x stays 0.
                float _offset = float.Parse(_node.Attributes["offset"].InnerText);
                _letter.Offset = new Vector2(0, _offset);
            }


            //
            string _points = _node.Attributes["uv"].InnerText;
            // The uv attribute holds left, top, right and bottom. For example "0.1,0.2,0.3,0.4"
            // gives Left 0.1, Top 0.8, Right 0.3 and Bottom 0.6.
            string[] _pointsSplit = _points.Split(',');
            //
            _letter.Left = float.Parse(_pointsSplit[0]);
            _letter.Top = 1 - float.Parse(_pointsSplit[1]);
            _letter.Right = float.Parse(_pointsSplit[2]);
            _letter.Bottom = 1 - float.Parse(_pointsSplit[3]);

            //
            _letter.Graphic = null;

            //
            LetterData.Add(_letter);
        }

        //
        _xTxtReader.Close();
        //
        _memStream.Close();
    }
    //
    public void SetMaterial(Material _material, string _resource)
    {
        // Only the material and its main texture change. m_FontTexture keeps its value and is
        // still passed to BuildQuad for new letters.
        m_Material = _material;
        //
        Texture2D _bottomTexture = Resources.Load(_resource) as Texture2D;
        m_Material.mainTexture = _bottomTexture;
    }
    //
    public void Reference(CLargeBitmapFont _font, bool _uniquematerial)
    {
        //
        if ( _uniquematerial )
        {
            // A separate material copies only the texture, so SetColour on this font leaves the
            // source untouched. In the shared case, a colour change affects both fonts.
            m_Material = new Material(Shader.Find("Custom/UIShader"));
            m_Material.mainTexture = _font.FontTexture;
        }else{
            m_Material = _font.m_Material;
        }

        //
        m_FontTexture = _font.FontTexture;
        DefaultLetterWidth = _font.DefaultLetterWidth;
        DefaultLetterHeight = _font.DefaultLetterHeight;
        Padding = _font.Padding;
        TextString = _font.TextString;
        Alignment = _font.Alignment;
        // The list and data objects are shared, not copied, so glyphs added through either font
        // appear in both.
        LetterData = _font.LetterData;
        Data = _font.Data;

        //
        Dirty = true;
    }
    //
    //  Find UV data for Character
    private Letter FindLetter(int _code)
    {
        //
        foreach (Letter _letter in m_pUVData)
        {
            //
            if (_letter.Code == _code)
            {
                //
                return _letter;
            }
        }

        //
        return null;
    }
    //
    public void SetPosition(Vector2 _position)
    {
        Position = _position;
        // Position alone does not set Dirty, so unless something else did, ProcessString reuses
        // the existing quads and only moves them.
        DirtyPosition = true;
        //
        ProcessString();
    }
    //
    public void SetBatchOffset(Vector2 _position)
    {
        //
        if (m_Batch != null)
            m_Batch.ObjectPtr.transform.position = _position;

    }
    //
    public void SetScale(float _scale)
    {
        //
        Scale = _scale;
        // Dirty makes ProcessString delete and rebuild every quad, so each new quad picks up the
        // new Scale as its GlobalScale.
        Dirty = true;
        //
        ProcessString();
    }

    //
    //
    //
    public float CalculateStringWidth(string _text)
    {
        //
        float _width = 0f;

        //
        for (int _L = 0; _L < _text.Length; _L++)
        {
            //
            if (_text[_L] == ' ')
            {
                //
                if (DefaultLetterWidth == -1)
                {
                    // For a space, padding is added after scaling, while for letters it is scaled.
                    // With width 20, Scale 2, SizeScale.x 1 and Padding 4, a space adds 44 and a
                    // letter adds 48.
                    _width += (LetterData[0].Size.x * Scale) * m_SizeScale.x + Padding;
                }
                else
                {
                    _width += (DefaultLetterWidth * Scale) * m_SizeScale.x + Padding;
                }

                //
                continue;
            }

            //
            Letter _letter = FindLetter(_text[_L]);
            //
            if (_letter == null)
                continue;

            //
            if (DefaultLetterWidth == -1)
            {
                //
                if (_text.Length == 1)
                {
                    // A one-character string is measured as the glyph alone, with no padding; the
                    // plain assignment is safe because there is only one pass.
                    _width = (_letter.Size.x * Scale) * m_SizeScale.x;
                }
                else
                {
                    _width += ((_letter.Size.x + Padding) * Scale) * m_SizeScale.x;
                }
            }
            else
            {
                //
                if (_text.Length == 1)
                {
                    // Same single-character rule with the fixed width: 20 at Scale 1.5 gives 30.
                    _width = (DefaultLetterWidth * Scale) * m_SizeScale.x;
                }
                else
                {
                    _width += ((DefaultLetterWidth + Padding) * Scale) * m_SizeScale.x;
                }
            }
        }

        //
        return _width;
    }

    //
    private void StringWidth(ref float _width, ref Vector2 _position)
    {
        //
        float _size = 0;

        //
        for (int _L = 0; _L < TextString.Length; _L++)
        {
            //
            if (TextString[_L] == ' ')
            {
                //
                if (DefaultLetterWidth != -1)
                {
                    //
                    _width += ((DefaultLetterWidth + Padding) * Scale) * m_SizeScale.x;
                }
                else
                {
                    //
                    _width += ((LetterData[0].Size.x + Padding) * Scale) * m_SizeScale.x;
                }

                //
                continue;
            }

            //
            Letter _letter = FindLetter(TextString[_L]);

            //
            if (_letter != null)
                _size = _letter.Size.x;
            else
                _size = 16;
            // The fixed width overrides the glyph width, and a character with no glyph adds
            // nothing because of the continue below.
            if (DefaultLetterWidth != -1)
                _size = DefaultLetterWidth;

            //
            if (_letter == null)
                continue;

            //
            if (TextString.Length == 1)
            {
                //
                _width = (_size * Scale) * m_SizeScale.x;
            }
            else
            {
                //
                _width += ((_size + Padding) * Scale) * m_SizeScale.x;
            }
        }


        //
        if (m_Alignment == _Alignment.CENTER)
        {
            // For example a measured width of 120 and a start x of 400 give a centred start of
            // 340.
            _position.x -= _width / 2;
        }
        else if (m_Alignment == _Alignment.RIGHT)
        {
            _position.x -= _width;
        }
    }

    //
    private void ProcessString()
    {
        //
        // Empty text still goes on while old quads are left, so they are removed.
        if ( TextString.Length <= 0 && m_StringGraphics.Count == 0 )
            return;

        //
        m_Material.SetColor( "_Color", Colour );

        //
        int _L = 0;

        //
        if (Dirty)
        {
            // Every existing quad is returned to the manager before the list is cleared. With no
            // manager the quads are not deleted, but the list is still emptied.
            for (_L = 0; _L < m_StringGraphics.Count; _L++)
            {
                //
                if (UIQuadManager.Instance != null)
                {
                    if (m_StringGraphics[_L].Graphic != null)
                    {
                        UIQuadManager.Instance.Delete(m_StringGraphics[_L].Graphic);
                        m_StringGraphics[_L].Graphic = null;
                    }
                }
            }

            //
            m_StringGraphics.Clear();
        }


        // The start point is passed by ref to StringWidth, which shifts x for alignment. _width
        // then keeps that aligned x as the return point for '|'.
        Vector2 _position = Position + OffsetPosition;
        //
        Letter _previousLetter = null;

        //
        m_PixelStringWidth = 0;
        //
        StringWidth(ref m_PixelStringWidth, ref _position);

        //
        float _width = _position.x;

        //
        Letter _letter = null;

        //
        Letter _tempLetter = null;

        //
        bool _gap = false;

        //
        float _size = 0;

        //
        int _count = 0;

        //
        for (_L = 0; _L < TextString.Length; _L++)
        {
            //
            if (Dirty)
            {
                _tempLetter = new Letter();
                // Dirty path: each character gets a fresh Letter to hold a new quad, and the glyph
                // metrics come from LetterData.
                _letter = FindLetter(TextString[_L]);
            }
            else
            {
                _letter = null;
                // Reuse path: _count only advances for letters that got a quad, so it walks
                // m_StringGraphics in the same order the quads were built.
                if (_count < m_StringGraphics.Count && FindLetter(TextString[_L]) != null)
                {
                    _letter = m_StringGraphics[_count];
                }
            }

            //
            if (DefaultLetterWidth != -1)
            {
                //
                _size = DefaultLetterWidth;
            }
            else
            {
                //
                if (_letter != null)
                {
                    //
                    _size = _letter.Size.x * _letter.Scale;
                }
            }

            //
            bool _skip = false;
            //
            if ( TextString[_L] == ' ' )
            {
                //
                _position.x += m_Direction.x * ( (32 + Padding) * Scale ) * m_SizeScale.x;
                // A space advances a fixed 32 units plus padding, whatever the font's glyph sizes.
                _position.y += m_Direction.y * ( (32 + Padding) * Scale ) * m_SizeScale.x;
            }
            else
            {
                //
                try
                {
                    //
                    _position.x += m_Direction.x * ( ( _size / 2 + Padding ) * Scale ) * m_SizeScale.x;
                    // Each letter moves half its width plus padding before it is placed. The shift
                    // below, based on the previous letter, makes up the other half.
                    _position.y += m_Direction.y * ( ( _size / 2 + Padding ) * Scale ) * m_SizeScale.x;

                    //
                    if (Flipped == false)
                    {
                        if (TextString[_L] == '|')
                        {
                            // '|' starts a new line when the text is not flipped: y moves by
                            // DefaultLetterHeight, x returns to the aligned start, and no quad is
                            // made.
                            _position.y += DefaultLetterHeight;
                            _position.x = _width;
                            _skip = true;
                        }
                    }
                }
                catch
                {
                    // Any exception during the advance is only logged, and layout carries on with
                    // the next character.
                    Util.Log(this, "ERROR");
                }
            }

            //
            if (_letter != null && !_skip)
            {
                //
                if (Dirty)
                {
                    if (_tempLetter.Graphic == null)
                    {
                        //
                        _tempLetter.Graphic = Util.BuildQuad("Letter", m_Material, FontTexture, m_ZOverride);
                        // The height is the negated glyph height, while the width includes the
                        // glyph's own Scale and SizeScale.x.
                        _tempLetter.Graphic.Size = new Vector2((_letter.Size.x * _letter.Scale) * m_SizeScale.x, -_letter.Size.y * m_SizeScale.y);
                        _tempLetter.Graphic.OriginalSize = _tempLetter.Graphic.Size;
                        _tempLetter.Graphic.GlobalScale = Scale;
                        _tempLetter.Graphic.Colour = Colour;
                        _tempLetter.Graphic.RotationAngle = m_Angle;
                        // Copies the glyph size so the reuse path and the next letter's shift can
                        // read it from the built Letter.
                        _tempLetter.Size = _letter.Size;
                    }

                    _tempLetter.Left = _letter.Left;
                    _tempLetter.Right = _letter.Right;
                    _tempLetter.Top = _letter.Top;
                    _tempLetter.Bottom = _letter.Bottom;
                    _tempLetter.Graphic.SetUV(_letter.Left, _letter.Top, _letter.Right, _letter.Bottom);
                    _tempLetter.Graphic.Origin = m_LetterOrigin;
                    //
                    m_StringGraphics.Add(_tempLetter);
                }
                //
                ++_count;

                //
                if (TextString[_L] == ' ')
                {
                    //
                    _position.x += m_Direction.x * ((32 + Padding)* Scale)* m_SizeScale.x;
                    _position.y += m_Direction.y * ((32 + Padding) * Scale) * m_SizeScale.x;

                    //
                    _gap = true;
                }
                else
                {
                    //
                    if (_gap)
                    {
                        //
                        _position.x += m_Direction.x * ( ( 32 + Padding ) * Scale ) * m_SizeScale.x;
                        _position.y += m_Direction.y * ( ( 32 + Padding ) * Scale ) * m_SizeScale.x;
                    }
                    else
                    {
                        //
                        float _shift = 0;
                        //
                        if (DefaultLetterWidth != -1)
                        {
                            // With fixed width 20, Padding 0, Scale 1 and SizeScale 1, each letter
                            // moves 10 before and 10 after, so letters land at start+20, start+40
                            // and so on.
                            _shift = ((DefaultLetterWidth / 2) + Padding) * Scale * m_SizeScale.x;
                        }
                        else
                        {
                            // The first letter has no previous one, so only its own half width
                            // moves it.
                            if (_previousLetter != null)
                                _shift = ((_previousLetter.Size.x / 2) + Padding) * Scale * m_SizeScale.x;
                        }
                        //
                        _position.x += m_Direction.x * _shift;
                        _position.y += m_Direction.y * _shift;
                    }

                    //
                    _gap = false;
                }

                //
                if (!Dirty)
                {
                    //
                    if (_letter != null && _letter.Graphic != null)
                    {
                        // Not dirty: the quads built earlier are only moved to the recomputed
                        // positions.
                        _letter.Graphic.Position = new Vector3(_position.x, _position.y, m_ZOverride);
                        _letter.Graphic.DirtyPosition = true;
                    }
                }
                else
                {
                    //
                    if (_tempLetter != null && _tempLetter.Graphic != null)
                    {
                        //
                        _tempLetter.Graphic.Position = new Vector3(_position.x, _position.y, m_ZOverride);
                        _tempLetter.Graphic.DirtyPosition = true;
                    }
                }

                //
                _previousLetter = _letter;
            }
        }

        //
        CheckRenderArea();

        //
        if (m_Batch == null)
        {
            // The batch is named after the text at creation and is not renamed when the text
            // changes later.
            m_Batch = fenrolio.UIQuadBatcher.Instance.Add("QuadBatch_Text_" + TextString, m_Material);
            m_Batch.ExternalyBuilt = true;
            m_Batch.ObjectPtr.name = "QuadBatch_Text_" + TextString;
        }

        //
        BuildBatch();

        //
        Dirty = false;
    }
    //
    public void Offset( Vector2 _offset )
    {
        //
        Letter _letter = null;
        // Sets the same offset on every built quad; the positions from ProcessString are left as
        // they are.
        for( int _L = 0; _L < m_StringGraphics.Count; _L++ )
        {
            _letter = m_StringGraphics[_L];

            //
            _letter.Graphic.Offset = _offset;
            _letter.Graphic.DirtyPosition = true;
        }
    }
    //
    public void Text(string _text, bool _forceupdate)
    {
        //
        if (!_forceupdate && _text == TextString)
            return;

        //
        Dirty = true;
        // The check above returns when the new text equals the current one and no update is
        // forced. Otherwise the whole string is rebuilt.
        TextString = _text;
        // Dirty is already set, so this pass deletes the old quads and builds one per glyph of the
        // new text.
        ProcessString();
    }
    //
    public void BuildBatch()
    {
        //
        m_Batch.Clear();

        //
        for (int _L = 0; _L < m_StringGraphics.Count; _L++)
        {
            //
            if (m_StringGraphics[_L].Graphic != null)
            {
                //
                UIQuadManager.Instance.CalcQuadArrays(m_StringGraphics[_L].Graphic);
                //
                m_Batch.Add(m_StringGraphics[_L].Graphic);
            }
        }

        //
        m_Batch.Dirty = true;
    }
    //
    public void ForceUpdate( bool _dirty )
    {
        //
        Dirty = _dirty;
        //
        ProcessString();
    }


    //
    public void CheckRenderArea()
    {
        //
        if (m_TrimArea.width == 0 && m_TrimArea.height == 0)
            return;

        //
        Letter _letter = null;
        //
        for (int _L = 0; _L < m_StringGraphics.Count; _L++)
        {
            //
            _letter = m_StringGraphics[_L];

            //
            if (_letter.Graphic.Position.x >= m_TrimArea.xMin && _letter.Graphic.Position.y >= m_TrimArea.yMin)
            {
                // Bounds are inclusive. Letters inside get GlobalScale 1 and letters outside get
                // 0, which replaces any earlier per-letter scale.
                if (_letter.Graphic.Position.x <= m_TrimArea.xMax && _letter.Graphic.Position.y <= m_TrimArea.yMax)
                {
                    //
                    _letter.Graphic.GlobalScale = 1f;
                    //
                    continue;
                }
            }

    
            //
            _letter.Graphic.GlobalScale = 0f;
        }
    }

    //-----------------------------------------------------
    //  Update and Render
    //-----------------------------------------------------
    //
    public override void Render(bool _processanim)
    {
        //
        if (Dirty)
        {
            //
            if (!IgnoreDirtyFlag)
            {
                //
                ProcessString();

                //
                Dirty = false;
            }
        }
    }
    //
    public void Hide()
    {
        //
        if (m_Batch != null)
        {
            //
            m_Batch.ObjectPtr.SetActive(false);
        }
        else
        {

            //
            if (UIQuadManager.Instance != null)
            {
                //
                foreach (Letter _letter in m_StringGraphics)
                {
                    // Without a batch, each quad is deleted through the manager, but its entry
                    // stays in m_StringGraphics.
                    UIQuadManager.Instance.Delete(_letter.Graphic);
                }

            }
        }
    }
    //
    public void Show()
    {
        //
        if (m_Batch != null)
        {
            //
            m_Batch.ObjectPtr.SetActive(true);
        }
        else
        {
            //
            if (UIQuadManager.Instance != null)
            {
                //
                foreach (Letter _letter in m_StringGraphics)
                {
                    // Restores each quad's scale from the item's m_Scale, then runs a forced
                    // rebuild, and leaves Dirty set so the next Render builds again.
                    _letter.Graphic.GlobalScale = m_Scale;
                }

                //
                ForceUpdate(true);

                //
                Dirty = true;
            }
        }
    }

    //
    public void Destroy()
    {
        //
        if (m_StringGraphics != null)
        {
            //
            foreach (Letter _letter in m_StringGraphics)
            {
                //
                UIQuadManager.Instance.Delete(_letter.Graphic);
                // Each quad is released and the list is dropped entirely, so later calls that
                // index m_StringGraphics find null.
                _letter.Graphic = null;
            }

            //
            m_StringGraphics = null;
        }

        //
        if (m_Batch != null)
        {
            //
            UIQuadBatcher.Instance.Destroy(m_Batch, true);
            // The batch is handed to UIQuadBatcher for destruction and the field is cleared, so
            // Hide and Show fall back to their no-batch branch.
            m_Batch = null;
        }
    }

    //-----------------------------------------------------
    //  Change the colour of the font
    //-----------------------------------------------------
    public void SetColour(float _red, float _green, float _blue, float _alpha)
    {
        //        
        m_Colour.r = _red;
        // The colour goes to the material's _Color and to every quad. With a shared material from
        // Reference, the other font changes as well.
        m_Colour.g = _green;
        m_Colour.b = _blue;
        m_Colour.a = _alpha;

        //
        m_Material.SetColor("_Color", m_Colour);

        //
        Letter _letter = null;

        for (int _L = 0; _L < m_StringGraphics.Count; _L++)
        {
            _letter = m_StringGraphics[_L];

            //
            if (_letter.Graphic != null){
                _letter.Graphic.Colour = m_Colour;
            }
        }
    }
    //
    public void SetParent(Transform _transform)
    {
        //
        m_Parent = _transform;
    }
    //
    public void SetDetails( string _text, Vector2 _position, float _scale, float _padding, _Alignment _alignment, float _zoverride )
    {
        //
        Scale = _scale;
        // Order matters. ZOverride marks the text dirty, so SetPosition rebuilds the old text at
        // the new position. Text then rebuilds again, as the update is forced.
        Padding = _padding;
        Alignment = _alignment;
        ZOverride = _zoverride;
        //
        SetPosition(_position);
        //
        Text( _text, true );
    }
    //
    public UIQuadObject GetLetterQuad(int _id)
    {
        // Ids index the built letters, not the string. Characters without a glyph and '|' make no
        // quad, so in "a b" with no space glyph, id 1 is 'b'.
        return m_StringGraphics[_id].Graphic;
    }
    //
    public Letter GetLetter(int _id)
    {
        return m_StringGraphics[_id];
    }
    //
    public void LetterScaleOverride(int _id, float _scale)
    {
        // The override lasts until a rebuild, or until CheckRenderArea runs with a trim area set,
        // since that resets GlobalScale to 1 or 0.
        m_StringGraphics[_id].Graphic.GlobalScale = _scale;
    }
    //
    public void LetterAlpha(int _id, float _alpha)
    {
        m_StringGraphics[_id].Graphic.Alpha = _alpha;
    }
};
//----------------------------------------------------------------
