/*
 * Queues usage events before they are serialized: addElement numbers each element from a running
 * counter and returns a handle holding its list index, addElementAttribute uses that handle to
 * attach name/value pairs, and getElements hands over everything queued and empties the queue.
 */
using System.Collections.Generic;

namespace TotalCareSetup.Common.Utility
{
    public class CeeElementBuffer
    {
        private List<Element> m_elementList;
        private int m_elementSeq;

        public CeeElementBuffer()
        {
            m_elementSeq = 1;
            m_elementList = new List<Element>();
        }
        
        /// <summary>
        /// Null name or value become empty strings. The handle's index must still point into the
        /// list; handles issued before the last getElements call may be out of range, which throws,
        /// or may refer to a newer element.
        /// </summary>
        public void addElementAttribute(ICeeElementSequence seq, string name, string value)
        {
            if (name == null)
            {
                name = "";
            }
            if (value == null)
            {
                value = "";
            }
            AttributeElement att = new AttributeElement(name, value);
            (m_elementList[(seq.getValue())]).addAtt(att);
        }

        public ICeeElementSequence addElement(string name, string type)
        {                        
            if (name == null)
            {
                name = "";
            }
            if (type == null)
            {
                type = "";
            }
            // The sequence number and the list index differ by one: the first element gets
            // sequence 1 but index 0.
            Element element = new Element(name, type,m_elementSeq);            
            m_elementList.Add(element);
            CeeElementSequenceImpl seq = new CeeElementSequenceImpl(m_elementList.Count - 1);
            m_elementSeq += 1;
            return seq;
        }

        public Element[] getElements()
        {
            Element[] retArray = m_elementList.ToArray();
            // Clearing does not reset m_elementSeq, so numbering continues across drains unless
            // Seq is assigned.
            m_elementList.Clear();
            return retArray;
        }

        public int Count
        {
            get
            {
                int val = 0;
                if (m_elementList != null)
                {
                    val = m_elementList.Count;
                }
                return val;
            }
        }

        public int Seq
        {
            get { return m_elementSeq; }
            set { m_elementSeq = value; }
        }
        
        private class CeeElementSequenceImpl: ICeeElementSequence
        {
            private int m_index;
            
            public CeeElementSequenceImpl( int index )
            {
                m_index = index;
            }
            
            public int getValue()
            {
                return m_index;
            }
        }
    }
}
