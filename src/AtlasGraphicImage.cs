/*
 * Keeps one atlas image and an index on a Unity component; UpdateData picks the image by its
 * position in the atlas manager's filename list.
 */
using UnityEngine;

public class AtlasGraphicImage : MonoBehaviour {

	#region Internal Data Class
	
	[SerializeField] private fenrolio.Atlas_Image m_ImageData;
    [SerializeField] private int m_Index;
	
	#endregion Internal Data Class

    public fenrolio.Atlas_Image ImageData
    {
        get { return m_ImageData; }
		set {m_ImageData = value; }
    }

	public int Index
	{
		get {return m_Index; }
		set {m_Index = value;}
	}

    public void UpdateData(int _id)
    {	
        // An out-of-range id leaves the stored image unchanged.
        if(_id >= 0 && _id < fenrolio.CAtlasManager.Instance.Filenames.Count)
        {
            // Passing false makes the lookup accept only a filename of the same length.
            m_ImageData = fenrolio.CAtlasManager.Instance.Image(fenrolio.CAtlasManager.Instance.Filenames[_id], false);
        }
    }
}
