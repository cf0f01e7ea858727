// Helpers the test classes share: waiting for what a device stand-in or a poller brings (with or
// without handling the window's messages), and the nodes of frmMain's tree.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

namespace Workbench.Tests
{
    internal static class Waits
    {
        /// <summary>True once <paramref name="done"/> is, checked every 20 ms; false after the time given.</summary>
        public static bool WaitFor(Func<bool> done, int milliseconds = 5000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done() && watch.ElapsedMilliseconds < milliseconds)
                Thread.Sleep(20);
            return done();
        }

        /// <summary>Handles the window's messages until <paramref name="done"/> holds, for at most the time given.</summary>
        public static bool Pump(Func<bool> done, int milliseconds)
        {
            for (int i = 0; i < milliseconds / 10 && !done(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return done();
        }

        /// <summary>Every node of a tree, each before its children.</summary>
        public static IEnumerable<TreeNode> AllNodes(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                yield return node;
                foreach (TreeNode child in AllNodes(node.Nodes))
                    yield return child;
            }
        }
    }
}
