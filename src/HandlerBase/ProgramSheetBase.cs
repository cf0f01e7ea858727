/*
 * Runs a firmware programming sequence on a worker thread as a state machine that goes Connect,
 * Erase, Program, optionally Verify, then End, and drops to Failed as soon as a step returns false
 * or throws. Derived sheets override the four FM step methods, set _state to Connect, create
 * _asyncOperation on the UI thread and then start FlashMagicHandler. The steps share _state,
 * _filename, _errorMsg and _verifyRequired with the UI, and completion is posted back through
 * RaiseEvent so handlers run on the thread that created _asyncOperation.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;

namespace Workbench.HandlerBase
{
    /// <summary>
    /// Base sheet for programming device firmware.
    /// </summary>
    public class ProgramSheetBase : CustomSheetBase
    {
        /// <summary>
        /// Only Failed and End stop the handler loop, and Idle is left unchanged by it.
        /// </summary>
        protected enum StateMachine
        {
            Idle,
            Connect,
            Erase,
            Program,
            Verify,
            Disconnect,
            Failed,
            End
        }
        protected Comms.Base.PacketHandlerBase _packetHandler;
        protected Thread _smHandlerThread = null;
        /// <summary>
        /// Written by the UI thread before the worker starts, then only by the worker until
        /// ThreadComplete is raised.
        /// </summary>
        protected StateMachine _state = StateMachine.Idle;
        protected event ThreadCompleteDelegate ThreadComplete;
        /// <summary>
        /// Not created here; RaiseEvent dereferences it, so a derived class must create it before
        /// the handler thread finishes.
        /// </summary>
        protected AsyncOperation _asyncOperation = null;
        protected VellaZa.Controls.frmPleaseWait _frmPleaseWait;
        private System.ComponentModel.IContainer components;
        protected string _filename = string.Empty;
        /// <summary>
        /// Set by whichever step fails, so after a failure it holds that step's message.
        /// </summary>
        protected string _errorMsg = string.Empty;
        /// <summary>
        /// Read only after Program succeeds: true leads to Verify, false goes straight to End.
        /// </summary>
        protected bool _verifyRequired = true;
        protected delegate void ProgressUpdateDelegate(StateMachine State, UInt32 Value);
        protected delegate void ThreadCompleteDelegate();

        public ProgramSheetBase()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        protected virtual bool FMConnect()
        {
            throw new NotImplementedException();
        }

        protected virtual bool FMErase()
        {
            throw new NotImplementedException();
        }

        protected virtual bool FMProgram()
        {
            throw new NotImplementedException();
        }

        protected virtual bool FMVerify()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Each pass runs the step named by _state, and that step's bool result picks the next
        /// state. A success path with verify is Connect, Erase, Program, Verify, End, which takes
        /// four passes.
        /// </summary>
        protected void FlashMagicHandler()
        {
            while ((_state != StateMachine.Failed) && (_state != StateMachine.End))
            {
                try
                {
                    switch (_state)
                    {
                        case StateMachine.Connect:
                            if (FMConnect())
                                _state = StateMachine.Erase;
                            else
                                _state = StateMachine.Failed;
                            break;

                        case StateMachine.Erase:
                            if (FMErase())
                                _state = StateMachine.Program;
                            else
                                _state = StateMachine.Failed;
                            break;

                        case StateMachine.Program:
                            if (FMProgram())
                            {
                                if (_verifyRequired)
                                    _state = StateMachine.Verify;
                                else
                                    _state = StateMachine.End;
                            }
                            else
                                _state = StateMachine.Failed;
                            break;

                        case StateMachine.Verify:
                            if (FMVerify())
                                _state = StateMachine.End;
                            else
                                _state = StateMachine.Failed;
                            break;

                        // Idle never advances, so a thread started in Idle keeps polling every 100
                        // ms until another thread changes _state.
                        case StateMachine.Idle:
                            break;
                    }
                }
                catch (Exception e)
                {
                    // Any exception from a step is turned into a failure with the full exception
                    // text, so the loop still ends and ThreadComplete is still raised.
                    _errorMsg = "Unhandled Exception: " + e.ToString();
                    _state = StateMachine.Failed;
                }

                // The pause is skipped once the machine has finished, so completion is reported
                // without delay.
                if ((_state != StateMachine.Failed) && (_state != StateMachine.End))
                    Thread.Sleep(100);
            }

            // Passes null args, so the posted callback calls DynamicInvoke with null, which suits
            // the parameterless ThreadCompleteDelegate.
            RaiseEvent(ThreadComplete, null);
        }

        protected int GetCurrentPortNumber()
        {
            return _packetHandler.GetPortNumber();
        }

        protected int GetFirstFTDIPortNumber()
        {
            // Stays 0 if parsing fails, and callers treat 0 as no port found.
            int portNo = 0;

            try
            {
                string[] ports = Comms.Helper.FTDIHelper.GetFTDIPorts();
                // Skips the first three characters, so a name such as COM12 gives 12. An empty
                // port list throws on ports[0] and is caught below, returning 0.
                Int32.TryParse(ports[0].Substring(3), out portNo);

                return portNo;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        protected void RaiseEvent(Delegate eventDelegate, params object[] args)
        {
            // Post queues the callback to the synchronization context captured by _asyncOperation.
            // The null check runs there, so an event with no subscribers is dropped quietly.
            _asyncOperation.Post(delegate(object argobj)
            {
                if (eventDelegate != null)
                    eventDelegate.DynamicInvoke(argobj as object[]);
            }, args);
        }

        protected void BrowseForFirmware(string lastFirmware, string shortName, string fileExt)
        {
            OpenFileDialog dialog = new OpenFileDialog();

            dialog.Filter = string.Format("{0} Firmware Files (*.{1})|*.{1}", shortName, fileExt);
            dialog.Title = string.Format("Select a {0} Firmware File", shortName);
            dialog.Multiselect = false;
            dialog.CheckFileExists = true;

            // Preset so that a cancelled dialog leaves _filename at the previous firmware.
            _filename = lastFirmware;
            string dir = string.Empty;
            try
            {
                // Invalid path characters throw here. The catch leaves dir empty so the dialog
                // simply opens at its default folder.
                dir = System.IO.Path.GetDirectoryName(_filename);
            }
            catch (Exception)
            {
            }

            if (dir != string.Empty)
                dialog.InitialDirectory = dir;
            
            if (dialog.ShowDialog() != DialogResult.OK)
                return;

            _filename = dialog.FileName;
        }
  
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // CustomSheetBase
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "CustomSheetBase";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
