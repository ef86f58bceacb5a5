using System.Collections.Generic;
using UnityEngine;

namespace fenrolio
{
    /// <summary>
    /// Keeps the named quad batches, in the order they were made, and rebuilds the dirty ones each frame after
    /// UIQuadManager has recalculated the quads that changed. Lives on the scene object named "UIQuadBatcher".
    /// </summary>
    public class UIQuadBatcher : MonoBehaviour
    {
        public static UIQuadBatcher Instance;

        private List<CQuadBatch> m_Batches = new List<CQuadBatch>();

        void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// A new batch; names may repeat.
        /// </summary>
        public CQuadBatch Add(string _name, Material _material)
        {
            CQuadBatch batch = new CQuadBatch();
            batch.Name = _name;
            batch.AddComponents(_material);
            m_Batches.Add(batch);
            return batch;
        }

        /// <summary>
        /// The first batch of that name, or null.
        /// </summary>
        public CQuadBatch Get(string _name)
        {
            return m_Batches.Find(_batch => _batch.Name == _name);
        }

        /// <summary>
        /// A new batch with the quad's material, holding the quad.
        /// </summary>
        public CQuadBatch AddToNewBatch(string _name, UIQuadObject _quad)
        {
            CQuadBatch batch = Add(_name, _quad.MaterialPtr);
            batch.Add(_quad);
            return batch;
        }

        public void AddToBatch(string _name, UIQuadObject _quad)
        {
            CQuadBatch batch = Get(_name);
            batch.Add(_quad);
            batch.Dirty = true;
        }

        public void Destroy(CQuadBatch _batch, bool _destroyobjects)
        {
            _batch.Destroy(_destroyobjects);
            m_Batches.Remove(_batch);
        }

        public void Destroy(string _name, bool _destroyobjects)
        {
            CQuadBatch batch = Get(_name);
            if (batch != null)
                Destroy(batch, _destroyobjects);
        }

        void LateUpdate()
        {
            foreach (CQuadBatch batch in m_Batches)
            {
                // Rebuild only does work while the batch is dirty.
                batch.Rebuild();
            }
        }
    }
}
