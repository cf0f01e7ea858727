/*
 * Grid view model for QComms server timing settings. It exposes change-of-state enabling and a
 * keep-alive interval, both read and written straight through to the underlying server model. The
 * interval is shown with a seconds unit and limited to 5 to 86400.
 */
using System;
using VisualHint.SmartPropertyGrid;
using WorkshopPropertyGrid;
using Workbench.Q04plus.Model;
using Workbench.Q04plus.Model.Schema;

namespace Workbench.Q04plus.GUI.Sheets.ViewModel
{
    public class QCommsServer : Server
    {
        /// <summary>
        /// Hidden from the grid; the other properties go through it, and a model of another type
        /// makes it null, so their getters would throw.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public Workbench.Q04plus.Model.QCommsServer Data { get { return m_model as Workbench.Q04plus.Model.QCommsServer; } set { m_model = value; } }

       
        [SortedCategory("Timing Settings", 2)]
        [System.ComponentModel.Category("Timing Settings")]
        [System.ComponentModel.Description("Specifies whether the RTU will send Change Of State Messages.")]
        [System.ComponentModel.DisplayName("COS Enabled")]
        [PropertyFeel("checkbox")]
        [PropertyLook(typeof(PropertyCheckboxLook))]
        [SortedProperty(7)]
        public bool CoSEnabled { get { return Data.CoSEnabled; } set { Data.CoSEnabled = value; } }

        /// <summary>
        /// Supplies the fixed "s" unit that the edit-unit look shows beside KeepAliveInterval.
        /// </summary>
        [ValueAddedToProperty("unit", "KeepAliveInterval")]
        public string KeepAliveIntervalUnit { get { return "s"; } }

        [PropertyLook(typeof(PropertyUnitLook))]
        [System.ComponentModel.Category("Timing Settings")]
        [System.ComponentModel.Description("Specifies how often the Base Station is polled to verify that the TCP connection is still open (5 .. 86400).")]
        [System.ComponentModel.DisplayName("TCP Keep-Alive Interval")]
        [SortedCategory("Timing Settings", 2)]
        [PropertyFeel("editunit")]
        [PropertyValidator(typeof(PropertyValidatorRange), 5, 86400)]
        [SortedProperty(8)]
        public Int32 KeepAliveInterval { get { return Data.KeepaliveInterval / 1000; } set { Data.KeepaliveInterval = value * 1000; } }

        public QCommsServer()
        {
        }

    }
}
