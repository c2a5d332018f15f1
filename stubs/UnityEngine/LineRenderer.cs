// Stands in for Unity's UnityEngine.LineRenderer: the line's points, widths and colours, kept as set (nothing is drawn).
using System;

namespace UnityEngine
{
    public sealed class LineRenderer : Renderer
    {
        private Vector3[] m_Positions = new Vector3[0];
        private float m_StartWidth = 1f;
        private float m_EndWidth = 1f;
        private Color m_StartColor = Color.white;
        private Color m_EndColor = Color.white;

        public bool useWorldSpace { get; set; } = true;

        public void SetVertexCount(int count)
        {
            Array.Resize(ref m_Positions, Math.Max(count, 0));
        }

        public int positionCount
        {
            get { return m_Positions.Length; }
        }

        public Vector3 GetPosition(int index)
        {
            return m_Positions[index];
        }

        public void SetPosition(int index, Vector3 position)
        {
            m_Positions[index] = position;
        }

        /// <summary>Sets as many points as the line has (the array may be longer or shorter).</summary>
        public void SetPositions(Vector3[] positions)
        {
            Array.Copy(positions, m_Positions, Math.Min(positions.Length, m_Positions.Length));
        }

        public void SetWidth(float start, float end)
        {
            m_StartWidth = start;
            m_EndWidth = end;
        }

        public void SetColors(Color start, Color end)
        {
            m_StartColor = start;
            m_EndColor = end;
        }
    }
}
