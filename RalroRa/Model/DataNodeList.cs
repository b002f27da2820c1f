using System.Collections.Generic;

namespace RalroRa.Model
{
    /// <summary>
    /// A list read through a cursor: MoveFrist, then GetCurrentValue and MoveNext ListCount times.
    /// </summary>
    public class DataNodeList
    {
        private readonly List<DataNode> m_Nodes = new List<DataNode>();
        private int m_Current = 0;

        public void Append(DataNode node)
        {
            m_Nodes.Add(node);
        }

        /// <summary>
        /// 索引移动到最开始
        /// </summary>
        public void MoveFrist()
        {
            m_Current = 0;
        }

        public void MoveNext()
        {
            m_Current++;
        }

        public DataNode GetCurrentValue()
        {
            return m_Nodes[m_Current];
        }

        public int ListCount
        {
            get { return m_Nodes.Count; }
        }
    }
}
