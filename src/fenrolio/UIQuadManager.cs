using System.Collections.Generic;
using UnityEngine;

namespace fenrolio
{
    /// <summary>
    /// Hands out UI quads from a pool reserved at start, and each frame puts the used quads that no batch holds
    /// into a batch of their material, recalculates the quads that changed and marks their batches for a rebuild.
    /// </summary>
    public class UIQuadManager : MonoBehaviour
    {
        public static UIQuadManager Instance;

        /// <summary>
        /// Quads reserved at start; grows when every quad is in use.
        /// </summary>
        public int m_ReserveQuads = 512;

        private List<UIQuadObject> m_Quads = new List<UIQuadObject>();

        /// <summary>
        /// One batch a material for the used quads that no script put in a batch of its own.
        /// </summary>
        private List<CQuadBatch> m_MaterialBatches = new List<CQuadBatch>();

        void Awake()
        {
            Instance = this;

            for (int i = 0; i < m_ReserveQuads; i++)
            {
                m_Quads.Add(new UIQuadObject());
            }
        }

        /// <summary>
        /// A free reserved quad in a fresh state, reserving one more when all are in use.
        /// </summary>
        public UIQuadObject Add(Material _material, Texture2D _texture, float _zoverride)
        {
            UIQuadObject quad = new UIQuadObject();
            int index = m_Quads.FindIndex(_quad => !_quad.Used);
            if (index == -1)
            {
                m_Quads.Add(quad);
                m_ReserveQuads++;
            }
            else
            {
                m_Quads[index] = quad;
            }

            quad.Used = true;
            quad.MaterialPtr = _material;
            quad.ZOverride = _zoverride;

            if (_material != null && _texture != null)
                _material.mainTexture = _texture;

            return quad;
        }

        /// <summary>
        /// Gives the quad back to the pool and takes it out of the batch that holds it.
        /// </summary>
        public void Delete(UIQuadObject _quad)
        {
            if (_quad == null)
                return;

            _quad.Used = false;
            if (_quad.QuadBatch != null)
            {
                _quad.QuadBatch.Dirty = true;
                _quad.QuadBatch.Remove(_quad);
            }
        }

        /// <summary>
        /// Works out the quad's corners about its centre and its UVs, and clears its dirty flags.
        /// </summary>
        public void CalcQuadArrays(UIQuadObject _quad)
        {
            float halfWidth = _quad.Size.x * _quad.GlobalScale / 2.0f;
            float halfHeight = _quad.Size.y * _quad.GlobalScale / 2.0f;
            Vector3 offset = new Vector3(_quad.Offset.x, -_quad.Offset.y, 0.0f);

            _quad.SingleVerts[0] = new Vector3(-halfWidth, halfHeight, 0.0f) + offset;
            _quad.SingleVerts[1] = new Vector3(-halfWidth, -halfHeight, 0.0f) + offset;
            _quad.SingleVerts[2] = new Vector3(halfWidth, -halfHeight, 0.0f) + offset;
            _quad.SingleVerts[3] = new Vector3(halfWidth, halfHeight, 0.0f) + offset;

            Rect uv = _quad.UV;
            _quad.SingleUVs[0] = new Vector2(uv.xMin, uv.yMin);
            _quad.SingleUVs[1] = new Vector2(uv.xMin, uv.yMax);
            _quad.SingleUVs[2] = new Vector2(uv.xMax, uv.yMax);
            _quad.SingleUVs[3] = new Vector2(uv.xMax, uv.yMin);

            _quad.Dirty = false;
            _quad.DirtyPosition = false;
            _quad.DirtyRotation = false;
            _quad.DirtyScale = false;
            _quad.DirtySize = false;
            _quad.DirtyColour = false;

            Game.Instance.DebugInfo.m_QuadRebuildsPerFrame++;
        }

        /// <summary>
        /// Recalculates the quad and marks its batch for a rebuild.
        /// </summary>
        public void RebuildMesh(UIQuadObject _quad)
        {
            CalcQuadArrays(_quad);
            if (_quad.QuadBatch != null)
                _quad.QuadBatch.Dirty = true;
        }

        public void ForceUpdate()
        {
            foreach (UIQuadObject quad in m_Quads)
            {
                if (quad.Used)
                    RebuildMesh(quad);
            }
        }

        private void AddToMaterialBatch(UIQuadObject _quad)
        {
            CQuadBatch batch = m_MaterialBatches.Find(_batch => _batch.MaterialPtr == _quad.MaterialPtr);
            if (batch == null)
            {
                batch = UIQuadBatcher.Instance.Add("UIQuadManager", _quad.MaterialPtr);
                m_MaterialBatches.Add(batch);
            }

            batch.Add(_quad);
            batch.Dirty = true;
        }

        void LateUpdate()
        {
            foreach (UIQuadObject quad in m_Quads)
            {
                if (!quad.Used)
                    continue;

                Game.Instance.DebugInfo.m_QuadsReservedAndUsed++;
                if (quad.QuadBatch == null)
                    AddToMaterialBatch(quad);
                if (quad.Dirty || quad.DirtyPosition || quad.DirtyRotation || quad.DirtyScale || quad.DirtySize || quad.DirtyColour)
                    RebuildMesh(quad);
            }
        }
    }
}
