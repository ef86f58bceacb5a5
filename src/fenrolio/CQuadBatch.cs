/*
 * Batches many UIQuadObjects into one mesh on a single GameObject, so they draw through one
 * MeshRenderer with one material. AddComponents must run first, because it creates the object
 * under "UIQuadBatcher", the renderer that the MaterialPtr setter writes to, and the empty mesh
 * that Rebuild fills. Add, Remove and Clear keep the quad list, and Rebuild regenerates vertices,
 * colours, UVs and triangles for every quad only while Dirty is true, then clears the flag. A
 * MeshCollider added through AddMeshCollider is pointed at the new mesh after each rebuild.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using fenrolio;

namespace fenrolio
{
    public class CQuadBatch
    {
        private bool                        m_ExternalyBuilt;

        /// <summary>
        /// Material used for renderer
        /// </summary>
        private Material                    m_Material;

        private string                      m_Name = string.Empty;

        /// <summary>
        /// Chances are the MeshFilter will get re-used, so we will let the QuadBatch class handle the initialization of it
        /// </summary>
        private GameObject                  m_Object;
        /// <summary>
        /// Created in AddComponents; Rebuild and AddMeshCollider dereference it, so neither may run
        /// before that.
        /// </summary>
        private MeshFilter                  m_Filter;
        private MeshRenderer                m_Renderer;
        /// <summary>
        /// Null until AddMeshCollider runs; Rebuild treats a non-null value as the signal to
        /// refresh the collider mesh.
        /// </summary>
        private Collider                    m_Collider;

        /// <summary>
        /// Starts true, so the first Rebuild after AddComponents builds the mesh.
        /// </summary>
        private bool                        m_Dirty = true;
        private List<UIQuadObject>          m_Quads    = new List<UIQuadObject>();

        /// <summary>
        /// Buffers reused across rebuilds to fill the mesh arrays; each quad adds four vertices,
        /// colours and UVs and six indices.
        /// </summary>
        private List<Vector3>               m_Vertices = new List<Vector3>();
        private List<Vector2>               m_UV       = new List<Vector2>();
        private List<Color>                 m_Colours  = new List<Color>();
        private List<int>                   m_Indices  = new List<int>();

        /// <summary>
        /// Name of this quadbatch
        /// </summary>
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }


        public bool Dirty
        {
            get { return m_Dirty; }
            set { m_Dirty = value; }
        }

        public bool ExternalyBuilt
        {
            get { return m_ExternalyBuilt; }
            set { m_ExternalyBuilt = value; }
        }


        /// <summary>
        /// Material used for rendering
        /// </summary>
        public Material MaterialPtr
        {
            get { return m_Material; }
            // Writes through to the renderer, which exists only after AddComponents has run.
            set { m_Material = value; m_Renderer.sharedMaterial = m_Material;}
        }

        /// <summary>
        /// The gameobject in which all the quads are batched in
        /// </summary>
        public GameObject ObjectPtr
        {
            get { return m_Object; }
        }

        public List<UIQuadObject> Quads
        {
            get { return m_Quads; }
            set { m_Quads = value; }
        }

        public int Count
        {
            get { return m_Quads.Count; }
        }

        #region Quad
        /// <summary>
        /// Add, Remove and Clear keep the quad's QuadBatch back-reference in step with membership
        /// of this list.
        /// </summary>
        public void Add(UIQuadObject _quad)
        {
            _quad.QuadBatch = this;
            m_Quads.Add(_quad);
        }

        public void Clear()
        {
            for(int i = 0; i < m_Quads.Count; i++)
            {
                m_Quads[i].QuadBatch = null;
            }
            m_Quads.Clear();
        }


        public void Remove(UIQuadObject _quad)
        {
            _quad.QuadBatch = null;
            m_Quads.Remove(_quad);
        }
        #endregion

        /// <summary>
        /// Destroys this instance of the quadBatch . The object will be destroyed aswell
        /// </summary>
        public void Destroy(bool _destroygameobjects)
        {
            if(m_Filter != null)
            {
                if(m_Filter.sharedMesh != null)
                {
                    GameObject.Destroy(m_Filter.sharedMesh);
                    m_Filter.sharedMesh = null;
                }
            }

            // Quads are marked unused and the list is emptied before the object goes. The mesh is
            // destroyed on its own, because destroying a GameObject does not destroy a Mesh
            // created in code.
            for(int i = 0; i < m_Quads.Count; i++)
            {
                m_Quads[i].Used = false;
            }

            m_Quads.Clear();

            GameObject.Destroy(m_Object);
        }

        public void AddComponents(Material _material)
        {
            m_Object                    = new GameObject();
            m_Object.name               = "QuadBatch_" + m_Name;
            m_Object.transform.parent   = GameObject.Find("UIQuadBatcher").transform;
            m_Object.transform.position = Vector3.zero;
            m_Object.transform.localScale= Vector3.one;
            m_Object.transform.localRotation = Quaternion.identity;

            m_Renderer                  = m_Object.AddComponent<MeshRenderer>();
            // Must follow the creation of m_Renderer, since the MaterialPtr setter assigns the
            // material to it.
            MaterialPtr                 = _material;
            m_Filter                    = m_Object.AddComponent<MeshFilter>();

            m_Object.renderer.castShadows  = false;
            m_Object.renderer.receiveShadows = false;
            m_Object.isStatic               = true;

            // A new mesh owned by this batch; Destroy frees it.
            m_Filter.sharedMesh         = new Mesh();
            m_Filter.sharedMesh.name    = Name;
        }

        public void Rebuild()
        {
            // Returns early when no mesh exists or nothing has changed since the last build.
            if(m_Filter.sharedMesh == null)
                return;

            if(!m_Dirty)
                return;
                
            m_Vertices.Clear();
            m_Colours.Clear();
            m_UV.Clear();
            m_Indices.Clear();

            int _indicesOffset = 0;

            Vector3 _newPosition = Vector3.zero;
            float   _rotation;

            // Quad positions are in design space, with the origin at the top left and y pointing
            // down. Subtracting half the designed size and flipping y centres them: with a 1024 x
            // 768 design, (512, 384) maps to (0, 0) and (0, 0) maps to (-512, 384).
            Vector3 offsetAdditionPosition = Vector3.zero;
            offsetAdditionPosition.x += Game.Instance.m_fDesignedWidth / 2.0f;
            offsetAdditionPosition.y += Game.Instance.m_fDesignedHeight / 2.0f;

            for(int i = 0; i < m_Quads.Count; i++)
            {
                _rotation = m_Quads[i].RotationAngle;
                Vector3 _position = m_Quads[i].Position;
                Vector3 newPosition = Vector3.zero;
                newPosition.x = _position.x - offsetAdditionPosition.x;
                newPosition.y = offsetAdditionPosition.y - m_Quads[i].Position.y;
                newPosition.z = m_Quads[i].ZOverride;

                // Centre-origin quads are used as they are; top-left ones are shifted by half
                // their size to reach the centre that the corners are offset from.
                if(m_Quads[i].Origin == enums._ORIGIN.TopLeft)
                {
                    newPosition.x += m_Quads[i].Size.x / 2.0f;
                    newPosition.y -= m_Quads[i].Size.y / 2.0f;
                }

                // Corners are taken from SingleVerts in the order 1, 0, 3, 2, each rotated about
                // the quad's centre and then moved to its position.
                MoveAroundPointWithAngle(ref _newPosition, m_Quads[i].SingleVerts[1], _rotation);
                m_Vertices.Add(_newPosition + newPosition);

                MoveAroundPointWithAngle(ref _newPosition, m_Quads[i].SingleVerts[0], _rotation);
                m_Vertices.Add(_newPosition + newPosition);

                MoveAroundPointWithAngle(ref _newPosition, m_Quads[i].SingleVerts[3], _rotation);
                m_Vertices.Add(_newPosition + newPosition);

                MoveAroundPointWithAngle(ref _newPosition, m_Quads[i].SingleVerts[2], _rotation);
                m_Vertices.Add(_newPosition + newPosition);

                m_Colours.Add(m_Quads[i].Colour);
                m_Colours.Add(m_Quads[i].Colour);
                m_Colours.Add(m_Quads[i].Colour);
                m_Colours.Add(m_Quads[i].Colour);

                // SingleUVs is appended unchanged and pairs with these vertices by index; it must
                // hold four entries so the UV array matches the vertex count.
                m_UV.AddRange(m_Quads[i].SingleUVs);

                // Two triangles per quad, (0,1,3) and (1,2,3), relative to the quad's first
                // vertex; the offset grows by four, so the second quad uses 4 to 7.
                m_Indices.Add(0 + _indicesOffset);
                m_Indices.Add(1 + _indicesOffset);
                m_Indices.Add(3 + _indicesOffset);
                m_Indices.Add(1 + _indicesOffset);
                m_Indices.Add(2 + _indicesOffset);
                m_Indices.Add(3 + _indicesOffset);

                _indicesOffset += 4;

                // Centred on the unrotated quad centre with the quad's own size, so rotation does
                // not change these bounds.
                m_Quads[i].RenderBounds = new Bounds(newPosition, new Vector3(m_Quads[i].Size.x, m_Quads[i].Size.y, 0.5f));
            }

            // Clearing first lets a shorter vertex array be assigned without the old triangles
            // indexing past its end.
            m_Filter.sharedMesh.Clear();

            m_Filter.sharedMesh.vertices                   = m_Vertices.ToArray();
            m_Filter.sharedMesh.uv                         = m_UV.ToArray();
            m_Filter.sharedMesh.colors                     = m_Colours.ToArray();
            m_Filter.sharedMesh.triangles                  = m_Indices.ToArray();

            m_Filter.sharedMesh.RecalculateBounds();
            m_Filter.sharedMesh.RecalculateNormals();

            Game.Instance.DebugInfo.m_QuadBatchesRebuiltPerFrame++;

            // Setting sharedMesh to null and back makes the collider take up the rebuilt mesh.
            if(m_Collider != null)
            {
                m_Collider = m_Object.GetComponent<MeshCollider>();
                ((MeshCollider) m_Collider).sharedMesh = null;
                ((MeshCollider) m_Collider).sharedMesh = m_Filter.sharedMesh;
            }

            m_Dirty = false;
        }

       /// <summary>
       /// Moves point around a point using a angle
       /// </summary>
       /// <param name="_newposition"> Resulting point</param>
       /// <param name="_point"> The point</param>
       /// <param name="_angle"> The angle to rotate the poiunt</param>
        private void MoveAroundPointWithAngle(ref Vector3 _newposition, Vector3 _point, float _angle)
        {
            // An angle of 0 copies the point and keeps its z. Any other angle rotates the point by
            // 360 minus that many degrees, a clockwise turn by the angle, and sets z to 0: at 90,
            // (1, 0) becomes (0, -1).
            if(_angle == 0)
            {
                _newposition = _point;
                return;
            }

            _angle = 360 - _angle;

            _angle *= Mathf.Deg2Rad;
            _newposition.x = Mathf.Cos(_angle) * _point.x - Mathf.Sin(_angle) * _point.y;
            _newposition.y = Mathf.Sin(_angle) * _point.x + Mathf.Cos(_angle) * _point.y;
            _newposition.z = 0.0f;
        }

        public void Show(bool _value)
        {
            // Deactivating the batch object hides every quad in the batch at once.
            m_Object.SetActive(_value);
        }

        /// <summary>
        /// Adds a MeshCollider on the first call; later calls only re-point the existing one at the
        /// current mesh. Rebuild keeps the collider's mesh current but never adds one.
        /// </summary>
        public void AddMeshCollider()
        {
            if(m_Collider == null)
                m_Collider = m_Object.AddComponent<MeshCollider>();
            else
                ((MeshCollider) m_Collider).sharedMesh = null;
            ((MeshCollider) m_Collider).sharedMesh = m_Filter.sharedMesh;
        }
    }
}
