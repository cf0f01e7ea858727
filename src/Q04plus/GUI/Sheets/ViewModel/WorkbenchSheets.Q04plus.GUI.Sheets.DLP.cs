/*
 * Holds the values behind a DLP sheet and keeps the owning sheet passed to the constructor. The
 * two text fields start as "N/A", the counters start at zero and the rate starts at 500.
 */
using System.Windows.Forms;
using Workbench.Q04plus.GUI.Sheets.ViewModel;
using VellaZa.Controls;
using Comms.Base;

namespace Workbench.Q04plus.GUI.Sheets.ViewModel
{
    public class DLP
    {
        private string _dlpState = "N/A";
        private string _dlpRun = "N/A";
        private uint _dlpExecCount;
        private uint _dlpTotalTime;
        private byte _dlpMinTime;
        private byte _dlpMaxTime;
        private int _dlpRate = 500;
        private Workbench.Q04plus.GUI.Sheets.DLP m_owner;

        public DLP(Workbench.Q04plus.GUI.Sheets.DLP owner)
        {
            m_owner = owner;
        }
    }
}
