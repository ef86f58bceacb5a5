using UnityEngine;
using System.Collections.Generic;
using fenrolio;

//A skeleton class that holds general purpose functions

public enum _HexagonState
{
    None,
    Selected,
    DeSelected,
}

public class Util {
    public Util() { }

// ------------------- Helper functions -----------------

	public static void AddMeshSettings( ref GameObject obj, ref Mesh mesh, string meshname ) {
		mesh.Clear();
		mesh.name = meshname;
		obj = new GameObject( meshname + "_GameObject" );
		MeshFilter filt = obj.AddComponent<MeshFilter>();
		filt.mesh = mesh;
		obj.AddComponent<MeshRenderer>();
	}
	
	//Hash calculation for string
	public static void Hash ( string _text, ref long _hash ) {
		for(int i=0; i<_text.Length; i++) {
			// This is a djb2-style step, hash*33 XOR char, which wraps silently on overflow. The
			// result depends on the value _hash holds on entry, so callers have to seed it the
			// same way each time to get matching hashes.
			_hash = ((_hash << 5) + _hash) ^ (int)_text[i];
		} 
	}
	
	public static Vector2 Parse2( string text )
	{
		string[] tokens = text.Split(',');
		// float.Parse follows the current culture. Under a culture that uses a comma as the
		// decimal separator, comma splitting and number parsing conflict. Fewer tokens than needed
		// throws IndexOutOfRange, and extra tokens are ignored.
		float x = float.Parse( tokens[ 0 ] );
		float y = float.Parse( tokens[ 1 ] );
		
		return new Vector2( x, y );
	}
	
	public static Vector3 Parse3( string text )
	{
		string[] tokens = text.Split(',');
		
		float x = float.Parse( tokens[ 0 ] );
		float y = float.Parse( tokens[ 1 ] );
		float z = float.Parse( tokens[ 2 ] );
		
		return new Vector3( x, y, z );
	}
	
	public static Vector4 Parse4( string text )
	{
		string[] tokens = text.Split(',');
		
		float x = float.Parse( tokens[ 0 ] );
		float y = float.Parse( tokens[ 1 ] );
		float z = float.Parse( tokens[ 2 ] );
		float w = float.Parse( tokens[ 3 ] );
		
		return new Vector4( x, y, z, w );
	}
	
	public static Rect ParseRect( string text )
	{
		string[] tokens = text.Split(',');
		
		float x = float.Parse( tokens[ 0 ] );
		float y = float.Parse( tokens[ 1 ] );
		float z = float.Parse( tokens[ 2 ] );
		float w = float.Parse( tokens[ 3 ] );
		
		// The four tokens are read as x, y, width and height, not as two corner points.
		return new Rect( x, y, z, w );
	}
	
	public static Vector2 ScreenCenter()
	{
		float xCentre = Screen.width * 0.5f;
		float yCentre = Screen.height * 0.5f;
		
		Vector2 screenCentre = new Vector2( xCentre, yCentre );
		
		return screenCentre;
	}

	public static UIQuadObject BuildQuad( string _name, Material _material, Atlas_Image _image, float _zoverride )
	{
		//Create new quad
        UIQuadObject ui = UIQuadManager.Instance.Add( _material, _image.Sheet.TexturePtr, _zoverride );
		//Set UV 
		ui.SetUV( _image.UV.xMin, _image.UV.yMin, _image.UV.xMax, _image.UV.yMax );
		//Set default size
		ui.Size = _image.TrimSize;		
		ui.OriginalSize = ui.Size;
		ui.Name = _name;
		
		if ( _image.Rotated == 90 )
		{
			// An image packed rotated 90 degrees has its trimmed width and height swapped, so the
			// quad size is swapped to match and RotationOffset turns it back upright.
			ui.Size = new Vector2( _image.TrimSize.y, _image.TrimSize.x );
			ui.OriginalSize = ui.Size;	
			ui.RotationOffset = 90.0f;
		}
		
		return ui;
	}
	
	public static UIQuadObject BuildQuad( string _name, Material _material, string _imagename, float _zoverride )
	{
		//Set image from _atlas
		Atlas_Image image = CAtlasManager.Instance.Image( _imagename, false );
		
		if ( image != null )
		{	
			//Create new quad
            UIQuadObject ui = UIQuadManager.Instance.Add(_material, image.Sheet.TexturePtr, _zoverride);
            
			//Set UV 
			ui.SetUV( image.UV.xMin, image.UV.yMin, image.UV.xMax, image.UV.yMax );
			//Set default size
			ui.Size = image.TrimSize;
			ui.OriginalSize = ui.Size;
			ui.Name = _name;
	
			if ( image.Rotated == 90 )
			{
				ui.Size = new Vector2( image.TrimSize.y, image.TrimSize.x );
				ui.OriginalSize = ui.Size;
				ui.RotationOffset = 90.0f;
				ui.DirtyRotation = true;
			}
			
			return ui;
		}
		
		return null;
	}
	
	public static UIQuadObject BuildQuad( string _name, Material _material, string _imagename, float _zoverride, CQuadBatch _batch )
	{
		//Set image from _atlas
		Atlas_Image image = CAtlasManager.Instance.Image( _imagename, false );
		
		if ( image != null )
		{	
			//Create new quad
            UIQuadObject ui = UIQuadManager.Instance.Add(_material, image.Sheet.TexturePtr, _zoverride);
			
			//Set UV 
			ui.SetUV( image.UV.xMin, image.UV.yMin, image.UV.xMax, image.UV.yMax );
			//Set default size
			ui.Size = image.TrimSize;
			ui.OriginalSize = ui.Size;
			ui.Name = _name;
	
			if ( image.Rotated == 90 )
			{
				ui.Size = new Vector2( image.TrimSize.y, image.TrimSize.x );
				ui.OriginalSize = ui.Size;
				ui.RotationOffset = 90.0f;
				ui.DirtyRotation = true;
			}
			
			if ( _batch != null ) 
			{
				_batch.Add( ui );
			}
			
			return ui;
		}
		
		return null;
	}
	
	//Normal quad building
	public static UIQuadObject BuildQuad( string _name, Material _material, Texture2D _texture, float _zoverride )
	{
		UIQuadObject ui = UIQuadManager.Instance.Add( _material, _texture, _zoverride );
		ui.SetUV( 0.0f, 0.0f, 1.0f, 1.0f );			
		ui.Name = _name;
		ui.Size = new Vector2( _texture.width, _texture.height );
		ui.OriginalSize = ui.Size;
		
		return ui;
	}
	
	//Quad batch building
	public static UIQuadObject BuildQuad( string _name, Material _material, Texture2D _texture, float _zoverride, CQuadBatch _batch )
	{
		UIQuadObject ui = UIQuadManager.Instance.Add( _material, _texture, _zoverride );
		ui.SetUV( 0.0f, 0.0f, 1.0f, 1.0f );			
		ui.Name = _name;
		ui.Size = new Vector2( _texture.width, _texture.height );
		ui.OriginalSize = ui.Size;
		
		if ( _batch != null )
		{
			_batch.Add( ui );
		}
		
		return ui;
	}
	
	public static UIQuadObject BuildQuad( string _texture, float _zoverride, CQuadBatch _batch, Vector3 _position )
	{
		// Here the texture name is also used as the quad name, and the shared UI material is used.
		// An unknown image name gives null, as the other overloads do.
		UIQuadObject quad = Util.BuildQuad( _texture, Util.UIMaterial( false ), _texture, _zoverride, _batch );
		if ( quad != null )
			quad.Position = _position;
		
		return quad;
	}
	
	/// <summary>
	/// When _new is true the caller gets its own material instance. When false, the caller receives
	/// the shared Game material, so any change to it affects every quad that uses it.
	/// </summary>
	public static Material UIMaterial( bool _new ) {
		if (_new)
		{
            return new Material( Shader.Find( "Custom/UIShader" ) );
		}
		
		return Game.Instance.UIMaterial;
	}
	
	public static void Destroy( ref CLargeBitmapFont _object ) {		
		if ( _object == null ) {
			_object = null;
			return;
		}
		
		_object.Destroy();
		_object = null;
	}
	
	//Disposes of objects created from the quad/ui manager
	public static void Destroy( ref UIQuadObject _object ) {
		if ( _object == null ) {
			_object = null;
			return;
		}
		
        // The quad is removed through the manager that created it. The ref parameter is then
        // cleared so the caller's field cannot point at a deleted quad.
        UIQuadManager.Instance.Delete(_object);
		_object = null;
	}
	
	public static CBaseClass InitialiseClass( CBaseClass _class ) {
		if ( _class != null ) {
			_class.Initialise();
		}
		
		return _class;
	}
	
	public static void UpdateClass( CBaseClass _class ) {
		if ( _class != null ) {
			_class.Update();
		}
	}
	
	public static void FixedUpdateClass( CBaseClass _class ) {
		if ( _class != null ) {
			_class.FixedUpdate();
		}
	}
	
	public static void DestroyClass( CBaseClass _class ) {
		if ( _class != null ) {
			_class.Destroy();
			// This only clears the local parameter. The caller's reference still points at the
			// destroyed object.
			_class = null;
		}
	}
	
	public static void UpdateQuadWithNewResource( ref UIQuadObject _quad, string _resource ) {
		//Retrieve image
		Atlas_Image image = CAtlasManager.Instance.Image( _resource, false );
		if ( image != null )
		{
			//Update UV
			_quad.SetUV( image.UV );
            _quad.Size = image.TrimSize;
            _quad.OriginalSize = _quad.Size;
			//Rebuild quad
            UIQuadManager.Instance.RebuildMesh(_quad);
		}	
	}
		
	public static void UpdateQuadWithNewResource( UIQuadObject _quad, string _resource ) {
		//Retrieve image
		Atlas_Image image = CAtlasManager.Instance.Image( _resource, false );
		if ( image != null )
		{
			//Update UV
			_quad.SetUV( image.UV );
            _quad.Size = image.TrimSize;
            _quad.OriginalSize = _quad.Size;
			//Rebuild quad
            UIQuadManager.Instance.RebuildMesh(_quad);
		}
	}
	
	/// <summary>
	/// Keys are removed from index 0 as many times as there were keys at the start. Every remaining
	/// key shifts down after each removal, so the curve ends up empty. An empty curve runs zero
	/// iterations.
	/// </summary>
	public static void ClearAnimationTable( ref AnimationCurve _curve ) {
		int animation_limit = _curve.keys.Length;
		for(int i = 0; i < animation_limit; i++) {
			_curve.RemoveKey(0);
		}
	}
	
	//Print debug statement to unity console and pass it to Logging
	public static void Log( object _object, string _text ) {
		
		//Getting called method name from method stack
		var trace = new System.Diagnostics.StackTrace();
		// Frame 0 is Log itself, so frame 1 is the method that called Log. If Log is wrapped in
		// another helper, the wrapper's name is logged instead. Inlining by the runtime can also
		// change which frame this is.
		string name = trace.GetFrame(1).GetMethod().Name;
		
		//Concatenating full message
		string str = _object.GetType().Name + ":" + name + ":" + _text;
		
        Debug.Log(str);
        Logging.m_pInstance.Message(str);

		//Releasing trace
		trace = null;
	}
	
	//Give it new coordinate system where (0,0) is at screen center at the Designed Width and Height
	//of the game.
	public static void ConvertPosition( Vector3 _in, ref Vector3 _out ) {
        // Moves the origin to the centre of the designed resolution and flips y so it points up.
        // With a design of 1024x768, (0,0) becomes (-512,384) and (512,384) becomes (0,0). Only x
        // and y are written; _out.z keeps its previous value.
        _out.x = _in.x - Game.Instance.m_fDesignedWidth / 2.0f;
        _out.y = Game.Instance.m_fDesignedHeight / 2.0f - _in.y;
	}
	
	//Light check to see if it is fine to allow for a new touch to be caught
	public static bool AllowedTouchCheck() {
		// Returns true only when the game, the controller and its touch object all exist and
		// ActualSize is non-zero. The checks run left to right and stop at the first failure, so
		// Touch is never read while CGame_Controller.Instance is null.
		if(Game.Instance != null  &&  
			CGame_Controller.Instance != null  &&
			CGame_Controller.Instance.Touch != null  &&
			Game.Instance.ActualSize != 0.0f) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Shuffles the list in place and returns the same list instance. It makes _amount random pair
	/// swaps, at least one, so a small _amount leaves most entries where they were.
	/// </summary>
	public static List<T> ShuffleList<T>( List<T> _list, int _amount ) {
        
        //Fewer than two entries can never be exchanged
        if ( _list.Count < 2 )
        {
            return _list;
        }
        
        int iRandomPos = 0;
        int iExchangePos = 0;
        
        T temp = _list[0];
        
        do
        {
            // Range with int arguments excludes the upper bound, so both indexes fall in
            // 0..Count-1. When the two indexes match, nothing is swapped and _amount is not
            // reduced, so the loop simply draws again.
            iRandomPos = UnityEngine.Random.Range( 0, _list.Count );
            iExchangePos = UnityEngine.Random.Range( 0, _list.Count );
            
            //If not the same number
            if ( iRandomPos != iExchangePos )
            {
                //Exchange the value of the two indexes
                //temp = the first array values for later storage
                temp = _list[ iRandomPos ];

                //Exchange the original array index with the randomised index value
                _list[ iRandomPos ] = _list[ iExchangePos ];

                //Now exchange the original value index data back to the 
                //array index from its temporary copy
                _list[ iExchangePos ] = temp;			
                
                // Only swaps that actually happen count toward _amount. The do-while always makes
                // at least one swap, even when _amount is zero or negative on entry.
                _amount -= 1;
            }	
        }
        while( _amount > 0 );
		
		return _list;
	}
}
