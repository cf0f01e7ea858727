/*
 * Wraps a fixed-size byte array with a position counter: Length gives the capacity, or 0 when
 * there is no array, and Count gives the position, which starts at 0.
 */
using System;

namespace Workbench.Q04plus.Comms.WorkbenchProtocol
{
    public class PayloadBuffer
    {
        private byte[] m_buffer;
        private int m_iterator;

        public PayloadBuffer(int size)
        {
            m_buffer = new byte[size];
        }

        public int Length
        { 
            get 
            { 
                if (m_buffer == null) return 0;
                return m_buffer.Length; 
            }
        }

        public int Count
        {
            get { return m_iterator; }
        }

        public void Reset()
        {
            // Rewinds the position and zeroes every byte, keeping the same capacity.
            m_iterator = 0;
            Array.Clear(m_buffer, 0, m_buffer.Length);
        }

    }
}
