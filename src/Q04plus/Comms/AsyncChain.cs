/*
 * Then appends delegates in call order and returns the same chain, so calls can be strung
 * together. OnNextAction advances a shared index and invokes the delegate at that index, stopping
 * once the index passes the end of the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Workbench.Q04plus.Comms
{
    public class AsyncChain
    {
        List<AsyncChainDelegate> m_actions = new List<AsyncChainDelegate>();
        int m_nextActionIdx;

        public AsyncChain Execute(AsyncChainDelegate action)
        {
            return this;
        }

        public AsyncChain Then(AsyncChainDelegate action)
        {
            m_actions.Add(action);
            return this;
        }

        void OnNextAction()
        {
            m_nextActionIdx++;
            if (m_nextActionIdx >= m_actions.Count)
                return;
            m_actions[m_nextActionIdx].Invoke();
        }
    }
}
