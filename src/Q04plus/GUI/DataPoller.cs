/*
 * Polls one block of RTU inputs or outputs on a timer and raises OnDataRetrieved with each block
 * that comes back. Start arms the timer once a non-zero quantity is set. On each tick the IO type,
 * direction and view type choose a digital or analogue read and its data type, and the read is
 * sent with OnValuesRetrieved as the callback. A busy flag guarded by m_pollerLocker is set when a
 * request is sent and cleared by the callback, so ticks are skipped while a reply is pending;
 * after three skipped ticks the next one polls anyway. Stop disables the timer and clears the
 * flag.
 */
using System;
using System.Timers;

using Workbench.Q04plus.Comms.WorkbenchProtocol;
using Workbench.Q04plus.Comms.WorkbenchProtocol.RtuIO;

namespace Workbench.Q04plus.GUI
{
	using RtuIO = Workbench.Q04plus.Comms.WorkbenchProtocol.RtuIO;

	public class DataPoller
	{
		//===========================================================================
		// Constants
		//
		private const int C_NumberOfFailedPollsBeforeReset = 3;

		public enum DataViewType { Real = 0, Telemetry = 1, Notional = 2, Adc = 3 };
		public enum IOType { Analogue = 0, Digital = 1 };
		public enum Direction { None = 0, Input = 1, Output = 2 };

		public enum State { Running = 0, Stopped = 1 };

		//===========================================================================
		// Fields
		//

		bool m_debugPrint = false;

		/// <summary>
		/// Issues the reads; their replies come back through OnValuesRetrieved.
		/// </summary>
		protected Q04plus m_controller = null;

		private System.Timers.Timer m_pollingTimer;
		/// <summary>
		/// Guards m_pollerBusy and m_failedPolls, which the Elapsed handler and OnValuesRetrieved
		/// both touch.
		/// </summary>
		object m_pollerLocker = new object();
		/// <summary>
		/// Per instance, so each poller's busy flag is guarded by its own lock object.
		/// </summary>
		private bool m_pollerBusy = false;
		/// <summary>
		/// Consecutive ticks skipped while busy; set back to zero by any tick that finds the poller
		/// idle.
		/// </summary>
		int m_failedPolls = 0;

		/// <summary>
		/// Chooses the real, telemetry, notional or ADC form of the data type in the Get...Values
		/// methods.
		/// </summary>
		private DataViewType m_dataViewType = DataViewType.Real;

		private IOType m_dataType = IOType.Digital;
		private Direction m_direction = Direction.Input;

		/// <summary>
		/// First point and point count of the polled block; both are cast to ushort when sent, so
		/// only 0 to 65535 reach the RTU unchanged, and a count of zero stops Start from arming the
		/// timer.
		/// </summary>
		private int m_polledRangeStart;
		private int m_polledRangeQuantity;

		private System.Random m_analogueInputValuesGenerator = new Random();

		//---------------------------------------------------------------------------------------------------
		public event ValuesRetrievedDelegate OnDataRetrieved;

		
		/// <summary>
		/// With Direction.None, GetIOValues sends nothing on any tick until ADirection is set to
		/// Input or Output.
		/// </summary>
		public DataPoller(Q04plus controller, IOType dataType)
		{
			this.m_controller = controller;
			this.m_dataType = dataType;
			this.m_direction = Direction.None;
			this.SetupIOPollerTimer();
		}

		public DataPoller(Q04plus controller, IOType dataType, Direction direction)
		{
			this.m_controller = controller;
			this.m_dataType = dataType;
			this.m_direction = direction;
			this.SetupIOPollerTimer();
		}

		public DataViewType ADataViewType
		{
			get { return m_dataViewType; }
			set { m_dataViewType = value; }
		}

		public IOType ADataType
		{
			get { return m_dataType; }
			set { m_dataType = value; }
		}

		public Direction ADirection
		{
			get { return m_direction; }
			set { m_direction = value; }
		}


		public int RangeStart
		{
			get { return m_polledRangeStart; }
			set { m_polledRangeStart = value; }
		}

		public int RangeQuantity
		{
			get { return m_polledRangeQuantity; }
			set { m_polledRangeQuantity = value; }
		}

		/// <summary>
		/// Mirrors the timer: the poller counts as running exactly while the timer is enabled.
		/// </summary>
		public State AState
		{
			get
			{
				if (!this.m_pollingTimer.Enabled)
					return State.Stopped;

				return State.Running;
			}
		}

		/// <summary>
		/// Tick period in milliseconds, passed straight to the timer, which uses its default of 100
		/// ms until this is set.
		/// </summary>
		public double Interval
		{
			get
			{
				return this.m_pollingTimer.Interval;
			}
			set
			{
				this.m_pollingTimer.Interval = value;
			}
		}

		/// <summary>
		/// Sends no poll itself; the first request goes out on the first Elapsed tick, one Interval
		/// after the timer is enabled.
		/// </summary>
		public bool Start()
		{
			if (m_polledRangeQuantity == 0)
			{
				if (m_debugPrint)
					System.Diagnostics.Debug.WriteLine("IOPoller: NothingToPoll. Start failed.");
				return false;
			}
			m_pollingTimer.Enabled = true;
			return true;
		}

		/// <summary>
		/// The timer is disabled before the flag is cleared, so a later Start polls on its first
		/// tick even if an earlier reply never arrived.
		/// </summary>
		public void Stop()
		{
			m_pollingTimer.Enabled = false;
			Reset();
		}

		private void Reset()
		{
			//when entering here, the timer is stopped
			m_pollerBusy = false;
		}

		private void SetupIOPollerTimer()
		{
			// AutoReset keeps its default, so the timer keeps firing every Interval until it is
			// disabled.
			m_pollingTimer = new System.Timers.Timer(); //event driven - can be synchronized by VS project settings
			m_pollingTimer.Elapsed += new System.Timers.ElapsedEventHandler(PollingTimer_Elapsed);//sender can be cast to a System.Timers.Timer

		}

		private void PollingTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			lock (m_pollerLocker)
			{
				// Example: a reply is pending over four ticks; the first three raise m_failedPolls
				// to 1, 2 and 3 and return, and the fourth resets it to 0 and falls through to
				// poll again.
				if (m_pollerBusy)
				{
					//Not yet time to poll again, increment a busy timer
					if (m_failedPolls >= C_NumberOfFailedPollsBeforeReset)
					{
						//called if too many requests return error or time out.
						m_failedPolls = 0;
					}
					else
					{
						m_failedPolls++;
						return;
					}
				}
				else
				{
					m_failedPolls = 0;
				}

				// The flag is set only when the request was issued without error; a refused
				// request leaves the poller idle, so the next tick tries again.
				if (GetIOValues(m_dataViewType, m_polledRangeStart, m_polledRangeQuantity))
				{
					if (m_debugPrint)
						System.Diagnostics.Debug.WriteLine("\nIOPoller is sending poll at:");

					m_pollerBusy = true;
				}
			}
		}

		/// <summary>
		/// Returns false for Direction.None or any other unlisted combination, so nothing is sent
		/// and the busy flag stays clear.
		/// </summary>
		private bool GetIOValues(DataViewType type, int start, int quantity)
		{
			switch (m_dataType)
			{
				case IOType.Analogue:
					switch (m_direction)
					{
						case Direction.Input:
							return GetAIValues(type, start, quantity);

						case Direction.Output:
							return GetAOValues(type, start, quantity);
					}
					break;

				case IOType.Digital:
					switch (m_direction)
					{
						case Direction.Input:
							return GetDIValues(type, start, quantity);

						case Direction.Output:
							return GetDOValues(type, start, quantity);
					}
					break;
			}

			return false;
		}

		/// <summary>
		/// Maps the view type to a digital input type, falling back to the real type for unlisted
		/// views; Adc maps to TYPE_ADC, which is then read through ReadDigitalIO.
		/// </summary>
		private bool GetDIValues(DataViewType type, int start, int quantity)
		{
			RtuIO.DataType dataType;
			switch (type)
			{
				case DataViewType.Real:
					dataType = RtuIO.DataType.TYPE_RDI;
					break;
				case DataViewType.Telemetry:
                    dataType = RtuIO.DataType.TYPE_TDI;
					break;
				case DataViewType.Notional:
                    dataType = RtuIO.DataType.TYPE_NDI;
					break;
				case DataViewType.Adc:
                    dataType = RtuIO.DataType.TYPE_ADC;
					break;
				default:
                    dataType = RtuIO.DataType.TYPE_RDI;
					break;
			}

            Result result = m_controller.ReadDigitalIO(
							dataType,
							(ushort)start,
							(ushort)quantity,
							OnValuesRetrieved);

			// True means only that the read was issued; the values arrive later through
			// OnValuesRetrieved.
			return (result.IsError() == false);
		}

		/// <summary>
		/// There is no Adc case here, so an output poller in Adc view reads the real output type.
		/// </summary>
		private bool GetDOValues(DataViewType type, int start, int quantity)
		{
			RtuIO.DataType dataType;
			switch (type)
			{
				case DataViewType.Real:
					dataType = RtuIO.DataType.TYPE_RDO;
					break;
				case DataViewType.Telemetry:
					dataType = RtuIO.DataType.TYPE_TDO;
					break;
				case DataViewType.Notional:
					dataType = RtuIO.DataType.TYPE_NDO;
					break;
				default:
					dataType = RtuIO.DataType.TYPE_RDO;
					break;
			}

			Result result;
			result = m_controller.ReadDigitalIO(
						dataType,
							(ushort)start,
							(ushort)quantity,
							OnValuesRetrieved);

			return (result.IsError() == false);
		}

		/// <summary>
		/// Same mapping for analogue inputs, where Adc reads TYPE_ADC through ReadAnalogueIO.
		/// </summary>
		private bool GetAIValues(DataViewType type, int start, int quantity)
		{
            RtuIO.DataType dataType;
			switch (type)
			{
				case DataViewType.Real:
					dataType = RtuIO.DataType.TYPE_RAI;
					break;
				case DataViewType.Telemetry:
					dataType = RtuIO.DataType.TYPE_TAI;
					break;
				case DataViewType.Notional:
					dataType = RtuIO.DataType.TYPE_NAI;
					break;
				case DataViewType.Adc:
					dataType = RtuIO.DataType.TYPE_ADC;
					break;
				default:
					dataType = RtuIO.DataType.TYPE_RAI;
					break;
			}

			Result result = m_controller.ReadAnalogueIO(
							dataType,
							(ushort)start,
							(ushort)quantity,
							OnValuesRetrieved);

			return result.IsError() == false;
		}

		/// <summary>
		/// As with digital outputs, Adc has no case and falls through to the real output type.
		/// </summary>
		private bool GetAOValues(DataViewType type, int start, int quantity)
		{
            RtuIO.DataType dataType;
			switch (type)
			{
				case DataViewType.Real:
					dataType = RtuIO.DataType.TYPE_RAO;
					break;
				case DataViewType.Telemetry:
					dataType = RtuIO.DataType.TYPE_TAO;
					break;
				case DataViewType.Notional:
					dataType = RtuIO.DataType.TYPE_NAO;
					break;
				default:
					dataType = RtuIO.DataType.TYPE_RAO;
					break;
			}

			Result result = m_controller.ReadAnalogueIO(
							dataType,
							(ushort)start,
							(ushort)quantity,
							OnValuesRetrieved);

			return result.IsError() == false;
		}

		/// <summary>
		/// Clears the busy flag before anything else, so that a failed read also lets the next tick
		/// poll. The values are forwarded only when a handler is attached and the payload is
		/// RtuIO.Data.
		/// </summary>
		public void OnValuesRetrieved(Result result, Object data)
		{

			lock (m_pollerLocker)
			{
				if (m_pollerBusy)
					m_pollerBusy = false;
			}

			// A failed read raises no event; the timer simply polls again on a later tick.
			if (result.IsError())
			{
				return;
			}

			if (OnDataRetrieved != null)
			{
				if (data == null)
					return;

				// A payload of any other type is dropped without notice.
				if (!(data is RtuIO.Data))
					return;

				RtuIO.Data values = data as RtuIO.Data;

				OnDataRetrieved(values.Values, 
							values.Start, 
							values.Quantity, 
                            values.Type);
				if (m_debugPrint)
					System.Diagnostics.Debug.WriteLine("IOPoller: responded...");

			}
		}

	}
}
