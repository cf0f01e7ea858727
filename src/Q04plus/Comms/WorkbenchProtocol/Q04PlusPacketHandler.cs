/*
 * Queues workbench requests, sends each one as a frame over the serial link, and parses the reply
 * byte stream back into frames. Send enqueues a request; when none is in flight,
 * ProcessRequestQueue packs it into a Frame, and SendCurrentRequestFrame hands it to the base
 * packet queue and starts a timeout timer. ProcessIncomingData walks the base receive buffer
 * through a sync, command, length, payload and checksum state machine. A complete frame whose
 * command matches the current request ends that request and starts the next one. If no reply
 * comes, the timer resends the frame until the attempt count is used up, then reports no response.
 * The caller, the receive parser and the timer all change the current request, its frame and its
 * attempt count, and they do so under m_currentRequestStateLock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;

namespace Workbench.Q04plus.Comms.WorkbenchProtocol
{
	public class Q04PlusPacketHandler : global::Comms.Base.PacketHandlerBase
	{
		/// <summary>
		/// Send refuses new requests once this many are waiting; the request in flight is not
		/// counted.
		/// </summary>
		private const int C_QueueMaxSize = 100;
		private const int C_DEPRECATED_DefaultSendTimeout = 20;
		private const int C_TimeoutInfinite = Int32.MaxValue;
		/// <summary>
		/// Reply timeout in milliseconds, used when a request has no comms parameters or its
		/// Timeout is 0.
		/// </summary>
		private const int C_DefaultSendTimeout = 3000;
		/// <summary>
		/// Total sends allowed per request when it has no comms parameters; the first send counts
		/// as one.
		/// </summary>
		private const int C_DefaultRetries = 3;
		private const int PACKET_SYNC = 0xA5;

		/// <summary>
		/// Frame layout: sync byte, command byte, length byte, then the payload and a trailing
		/// checksum byte.
		/// </summary>
		private const int POS_SYNC = 0;
		private const int POS_CMD = 1;
		private const int POS_LEN = 2;
		private const int POS_PAYLOAD = 3;

		/// <summary>
		/// A length byte of 0xFF means a two-byte big-endian length follows, so a plain length byte
		/// covers 0 to 254 payload bytes.
		/// </summary>
		private const int EXT_LENGTH_FLAG = 0xFF;

		private Queue<RequestState> m_requestQueue = new Queue<RequestState>();

		private RequestState m_currentRequestState = null;
		/// <summary>
		/// Number of times the current frame has been sent; TimeoutTimerElapsed compares it with
		/// the allowed attempts.
		/// </summary>
		private int m_currentRequestStateAttempts = 0;
		private Frame m_currentRequestFrame;

		public	delegate	void	DiagnosticsReceivedDelegate(string message);
		public event DiagnosticsReceivedDelegate DiagnosticsReceived;

		private delegate void PktHandler(byte[] pkt);

		/// <summary>
		/// Maps an incoming command number, boxed as int, to a PktHandler for frames not tied to a
		/// request; Init fills it.
		/// </summary>
		private Hashtable _htPacketHandlers;
		/// <summary>
		/// Reply timer for the current request; its Elapsed callback runs on a thread-pool thread.
		/// </summary>
		private System.Timers.Timer m_timer;

		/// <summary>
		/// Guards the request queue and the current request, frame and attempt count, which the
		/// caller thread, the receive parser and the timer thread all change.
		/// </summary>
		private object m_currentRequestStateLock = new object();

		public enum Command : byte
		{
			ReadAnalogues = Request.CMD_READ_ANL_DATA,
			WriteDigitals = Request.CMD_WRITE_DIG_DATA,
		}

		public Result Send(RequestState request)
		{
			// The count is read and the request enqueued under the request lock, so the limit of
			// 100 is checked while holding the lock.
			// Starting the next request must happen under the request lock because the receive
			// parser and the timeout timer also change the current request.
			lock (this.m_currentRequestStateLock)
			{
				if (m_requestQueue.Count >= C_QueueMaxSize)
				{
					//queue is full
					return new Result(Result.ErrorCode.QueueFull,
						string.Format("Q04PlusPacketHandler.Send: queue is full ({0})", C_QueueMaxSize));
				}

				m_requestQueue.Enqueue(request);

				ProcessRequestQueue();
			}
			return new Result();
		}

		/// <summary>
		/// The command byte at POS_CMD is passed to the base queue as the packet id.
		/// </summary>
		private bool Send(Frame frame, int timeout)
		{
			
			return AddToPacketQueue((int)frame.Bytes[POS_CMD], frame.Bytes, timeout);
		}

		/// <summary>
		/// Callers hold m_currentRequestStateLock. The method does nothing while a request is in
		/// flight, so at most one request is outstanding.
		/// </summary>
		private void ProcessRequestQueue()
		{
			if (m_currentRequestState != null)
			{
				return;
			}

			if (m_requestQueue.Count == 0)
			{
				return;
			}

			RequestState requestState = m_requestQueue.Dequeue();

			Frame frame = new Frame(requestState.Request.GetProtocolCommand());
            bool result = requestState.Request.PackPayload(frame);

			if (result == false)
			{
				//notify that payload could not be packed
				requestState.Request.OnResponse(
					new Response(new Result(Result.ErrorCode.PayloadEncodingOrPacking,
											"Q04PlusPacketHandler.ProcessRequestQueue: could not pack/encode the payload")), requestState);
				// The failed request never becomes current, so the next queued request waits for
				// the next call into this method.
				return;
			}

			//all left to do is to send the frame

			//keep track of the current request
			m_currentRequestState = requestState;
			m_currentRequestFrame = frame;
			m_currentRequestStateAttempts = 0;

			SendCurrentRequestFrame();
		}

		private void SendCurrentRequestFrame()
		{
			if (m_currentRequestState == null)
			{
				return;
			}
			if (m_currentRequestFrame == null)
			{
				return;
			}


			_portState = PortState.IDLE; //make sure, will be set again in the datareceived handler
			// Passes Int32.MaxValue as the queue timeout; the reply wait for this request is timed
			// by m_timer, started below.
			bool result = this.Send(m_currentRequestFrame, C_TimeoutInfinite);

			if (result == false)
			{
				//notify that packet could not be sent
				m_currentRequestState.Request.OnResponse(
					new Response(
						new Result(Result.ErrorCode.PortClosed,
						"Q04PlusPacketHandler.ProcessRequestQueue: could not send the request (port is closed)")), m_currentRequestState);
				// On a send failure the request is cleared and the next queued request is started.
				ResetRequest();
				return;
			}

			//start the timeout timer
			int timeout = 0;
			if (m_currentRequestState == null || m_currentRequestState.CommsParams == null)
			{
				timeout = C_DefaultSendTimeout;
			}
			else
			{
				// A Timeout of 0 falls back to 3000 ms; for example, a Timeout of 500 arms the
				// timer for 500 ms.
				timeout = (m_currentRequestState.CommsParams.Timeout) != 0 ?
					m_currentRequestState.CommsParams.Timeout : C_DefaultSendTimeout;
			}
			this.StartTimer(timeout);

			// Counted after the send, so the count is 1 after the first send.
			m_currentRequestStateAttempts += 1;
		}

		/// <summary>
		/// Starts a packet in _packetBuffer with a zero length placeholder; payload bytes are
		/// appended at _pktPos and BuildPacketSend finishes the packet.
		/// </summary>
		private void BuildPacketStart(byte cmd)
		{
			_packetBuffer[POS_SYNC] = PACKET_SYNC;
			_packetBuffer[POS_CMD] = cmd; // cmd
			_packetBuffer[POS_LEN] = 0x00; // this will be the length
			_pktPos = POS_PAYLOAD; // data start
		}

		private bool BuildPacketSend()
		{
			return BuildPacketSend(10);
		}

		private bool BuildPacketSend(int timeout)
		{
			// Example: 4 payload bytes leave _pktPos at 7. The length byte is then 4, the checksum
			// covers 6 bytes from index 1 (command, length, payload) and is written at index 7,
			// and an 8-byte packet is queued. The cast keeps only the low byte of lengths above
			// 255.
			int payloadLength = _pktPos - POS_PAYLOAD;
			_packetBuffer[POS_LEN] = (byte)payloadLength;

			// calculate checksum
			_packetBuffer[_pktPos++] = global::Comms.Helper.Checksum.CalcChecksum(ref _packetBuffer, payloadLength + 2, 1);

			// raise send event
			byte[] pkt = new byte[_pktPos];
			for (int i = 0; i < _pktPos; i ++)
				pkt[i] = _packetBuffer[i];

			return AddToPacketQueue((int)pkt[1], pkt, timeout);
		}

		/// <summary>
		/// Runs when no matching reply arrived in time. Example with 3 attempts: the first send
		/// sets the count to 1, two timeouts resend (counts 2 and 3), and the third timeout fails
		/// the request with NoResponse and starts the next queued one.
		/// </summary>
		private void TimeoutTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			// Stopped first because a System.Timers.Timer repeats by default;
			// SendCurrentRequestFrame restarts it for a resend.
			StopTimer();

			lock (this.m_currentRequestStateLock)
			{
				if (m_currentRequestState == null)
				{
					return;
				}

				// Comms parameters with Attempts of 0 or 1 fail the request on the first timeout.
				int attempts = m_currentRequestState.CommsParams != null ? m_currentRequestState.CommsParams.Attempts : C_DefaultRetries;
				if (m_currentRequestStateAttempts < attempts)
				{
					// Slave that was interrupted during sending frames, for example a slave that was running a
					// diagnostic frame block and was without a netwerk connection. 
					// If a (difference in) netwerk connection is the case, the solution  is to resend the request

					// we have more attempts

					// resend frame
					SendCurrentRequestFrame();
				}
				else
				{
					RaiseEvent(m_currentRequestState.ResponseCallback, new Result(Result.ErrorCode.NoResponse, "No response"), null);
					ResetRequest();
				}
			}
		}

		private void StartTimer(double interval)
		{
			m_timer.Interval = interval;
			m_timer.Start();
		}

		private void StopTimer()
		{
			m_timer.Stop();
		}

		/// <summary>
		/// Base packet timeout: reports the failure with the pending command and drops the current
		/// request, which starts the next queued one; m_timer is not stopped here.
		/// </summary>
		protected override void PacketTimeout()
		{
			base.PacketTimeout();
			RaiseEvent(PacketReplyFailure, string.Format("Packet Timeout ({0})", GetPendingCommand()));
			ResetPendingRequest();
		}

		private byte GetPendingCommand()
		{
			if(m_currentRequestState == null)
			{
				// 0xFF stands for no pending request in the timeout message.
				return 0xFF;
			}

			if (m_currentRequestState.Request == null)
			{
				return 0xFF;
			}

			return m_currentRequestState.Request.GetProtocolCommand();
		}

		private enum EParserState
		{
			None,
			Sync,
			Command,
			Length,
			ExtLenghtMSB,
			ExtLengthLSB,
			Payload,
			Checksum,
			ChecksumError,
			FrameComplete
		};

		/// <summary>
		/// Parser state is kept between calls, so a frame may arrive split over several receive
		/// buffers.
		/// </summary>
		EParserState m_parserNextState = EParserState.Sync;

		private byte[] m_messageBuffer = new byte[2048];
		private byte m_incomingCommand;
		private int m_messageBufferPos;
		private int m_payloadLength;
		private int m_remainingPayloadCount;
		/// <summary>
		/// Running byte sum mod 256, reset at each sync byte; after that it covers the command,
		/// length bytes, payload and checksum.
		/// </summary>
		private byte m_bytesSum;

		
		protected override void ProcessIncomingData()
		{
            int i = 0;
			// The whole receive buffer is parsed and then cleared under _rcvBufferLock; the
			// request lock is taken inside it, so the two locks nest in this order here.
			lock (_rcvBufferLock)
			{
				for (; i < _rcvBuffer.Count; i++)
				{
                    byte nextByte = _rcvBuffer[i];
					// Added before the switch, so the sync byte is added and then zeroed, and the
					// checksum byte ends up in the sum.
					m_bytesSum += nextByte;

					switch (m_parserNextState)
					{
						case EParserState.Sync:
							// Bytes before a sync byte are skipped.
							if (nextByte == PACKET_SYNC)
							{
								m_bytesSum = 0;
								
								m_parserNextState = EParserState.Command;
							}
							break;

						case EParserState.Command:
							m_incomingCommand = nextByte;
							
							m_parserNextState = EParserState.Length;
							break;

						case EParserState.Length:
							if (nextByte == EXT_LENGTH_FLAG)
							{
								m_payloadLength = 0;
								m_parserNextState = EParserState.ExtLenghtMSB;
							}
							else
							{
								m_payloadLength = (int)nextByte;

								m_remainingPayloadCount = m_payloadLength;

								m_parserNextState = m_payloadLength != 0 ? EParserState.Payload : EParserState.Checksum;
							}
							break;

						case EParserState.ExtLenghtMSB:
							// Big-endian: bytes 0x01 0x00 give a length of 256.
							m_payloadLength = nextByte * 256;
							m_parserNextState = EParserState.ExtLengthLSB;
							break;

						case EParserState.ExtLengthLSB:
							m_payloadLength += nextByte;
							// Lengths over 2048 are dropped and the parser waits for the next
							// sync; a length of exactly 2048 fills the buffer and leaves no room
							// for the trailing zero.
							if (m_payloadLength > m_messageBuffer.Length)
							{
								//frame does not fit the message buffer, wait for the next sync
								m_payloadLength = 0;
								ResetParserState();
								break;
							}
							m_remainingPayloadCount = m_payloadLength;

							m_parserNextState = m_payloadLength != 0 ? EParserState.Payload : EParserState.Checksum;
							break;
						
						case EParserState.Payload:
							// m_messageBufferPos restarts at 0 on each parser reset, so the
							// payload starts at index 0.
							m_messageBuffer[m_messageBufferPos++] = nextByte;
							m_remainingPayloadCount--;

							if (m_remainingPayloadCount == 0)
							{
								m_parserNextState = EParserState.Checksum;
							}
							break;


						case EParserState.Checksum:
							if (m_messageBufferPos < m_messageBuffer.Length)
							{
								m_messageBuffer[m_messageBufferPos++] = 0; //end by a 0
							}

							//check checksum
							
							byte expectedChecksum = (byte)(-m_bytesSum);

							// A frame is valid when command, length bytes, payload and checksum
							// sum to 0 mod 256. Example: command 0x10, length 0x01 and payload
							// 0x20 sum to 0x31, so a checksum byte of 0xCF brings the sum to 0x100
							// and the value here to 0.
							if (expectedChecksum == 0)
							{
								m_parserNextState = EParserState.FrameComplete;
							}
							else
							{
								m_parserNextState = EParserState.ChecksumError;					
							}
							break;
					}

					if (m_parserNextState == EParserState.FrameComplete
						||
						m_parserNextState == EParserState.ChecksumError)
					{
						// A frame that fails the checksum is dropped and leaves the pending request
						// waiting for its timer.
						lock (this.m_currentRequestStateLock)
						{
							if (m_parserNextState == EParserState.FrameComplete)
							{
								// Called before the request is cleared, so the response handler
								// still sees the current request state.
								OnFrameReceived();

			
								// Only a frame carrying the current request's command ends it;
								// other frames, such as diagnostics, leave the request and its
								// timer running.
								if (RequestCommandMatches(m_incomingCommand))
								{
									ResetRequest();
								}
							}

							// Shallow reset: the payload length and remaining count stay until the
							// next frame overwrites them.
							ResetParserState();
						}
					}
				}

				_rcvBuffer.Clear();
			}
		}

		private bool RequestCommandMatches(byte command)
		{
			return m_currentRequestState != null &&
				m_currentRequestState.Request.GetProtocolCommand() == command;
		}

		private void ResetParserState()
		{
			ResetParserState(false);
		}

		/// <summary>
		/// Returns the parser to waiting for sync and zeroes the message buffer; a deep reset also
		/// clears the length counters and the running sum.
		/// </summary>
		private void ResetParserState(bool deep)
		{
			m_parserNextState = EParserState.Sync;

			Array.Clear(m_messageBuffer, 0, m_messageBuffer.Length);
			m_messageBufferPos = 0;
			m_incomingCommand = 0x00;

			if (deep)
			{
				m_payloadLength = 0;
				m_remainingPayloadCount = 0;
				m_bytesSum = 0;
			}
		}

		/// <summary>
		/// Drops the current request and starts the next queued one; stopping the timers is left to
		/// the caller.
		/// </summary>
		private void ResetPendingRequest()
		{
			if (IsSerialPortOpen())
			{
				_portState = PortState.IDLE; //essential to stop protocol traffic!
			}

			lock (this.m_currentRequestStateLock)
			{
				m_currentRequestState = null;
                m_currentRequestFrame = null;


				ProcessRequestQueue();
            }
		}

		/// <summary>
		/// Full reset: clears the parser, the outgoing packet buffer and the request queue, drops
		/// the current request and closes the serial port; m_timer is not stopped here.
		/// </summary>
		public void Reset()
		{
			ResetParserState(true);

			Array.Clear(_packetBuffer, 0, _packetBuffer.Length);
			_pktPos = 0;

			m_requestQueue.Clear();
			m_currentRequestState = null;
            m_currentRequestFrame = null;

			CloseSerialPort();
		}

		/// <summary>
		/// Ends the current request: stops both the request timer and the base packet timeout, then
		/// moves on to the next queued request.
		/// </summary>
		private void ResetRequest()
		{
			ResetTimeoutTimer();
			ResetPendingRequest();
		}


		private void ResetTimeoutTimer()
		{
			StopTimer();
			// Clears the base class timeout value while holding the lock on tmrPacketTimeout.
			lock (tmrPacketTimeout)
			{
				_timeout = 0;
			}
		}

		/// <summary>
		/// Copies exactly m_payloadLength bytes of the parsed payload. The listed commands go to
		/// the current request's Handler with a success Result, and are dropped if no request is
		/// pending. Other commands go to their registered PktHandler; only the diagnostics command
		/// is passed on, rebuilt as a Frame around the payload so the handler sees a full header.
		/// </summary>
		private void OnFrameReceived()
		{
            var exactData = new  byte[m_payloadLength];
            Array.Copy(m_messageBuffer, exactData, m_payloadLength);

            switch (m_incomingCommand)
			{
				case (byte)FrameCommand.Q04_PACKPROP_REQUSET_PACK_MEMORY_STRUCTURE:
                case (byte)FrameCommand.Q04_PACKPROP_SEND_PROPERTY_DATA:
                    case (byte)FrameCommand.Q04_PACKPROP_SEND_PROPERTY_PERMISSIONS_DATA:
                    case (byte)FrameCommand.Q04_RTU_DATA_TRANS_UPDATE_BOOT:
                    case (byte)FrameCommand.Q04_RTU_DATA_TRANS_UPDATE_APPLICATION:
                    case (byte)FrameCommand.Q04_RTU_DATA_TRANS_UPDATE_DONE:
                    case (byte)FrameCommand.Q04_RTU_DATA_TRANS_TEST_APPLICATION_COMPATABILITY:
                case (byte)FrameCommand.Q04_PACKPROP_OPERATION_REQUEST:
					if (m_currentRequestState == null)
					{
						return;
					}

					Result result = new Result(); //always ok

					//notify response received
					CommandHandler handler = m_currentRequestState.Handler;

					handler.ProcessResponse(new Response(result, exactData), m_currentRequestState);

					
					break;
				
				default:

					PktHandler  pktHandler = (PktHandler)_htPacketHandlers[(int)m_incomingCommand];
					if (pktHandler !=null)
					{
						if(m_incomingCommand == (byte) FrameCommand.Q04_DIAGNOSTICS_STATUS)
						{
							Frame frm = new Frame((byte) FrameCommand.Q04_DIAGNOSTICS_STATUS);
							frm.Payload(exactData);

							RaiseEvent(pktHandler, frm.Bytes);						
						}
					}
					break;
			}
		}

		#region Event Handlers

		/// <summary>
		/// Reads the header of a diagnostics frame: byte 2 is the length, or 0xFF followed by a
		/// big-endian 16-bit length in bytes 3 and 4. Data of 3 bytes or fewer is ignored, and the
		/// count is clamped to the bytes present after the header.
		/// </summary>
		private void OnDiagnosticsReceived(byte[]  data)
		{
			if(data.Length <= 3)
				return;

			int payloadLength = (int)data[0x02];
			int pos=0x03; //payload starts here
			if (payloadLength == EXT_LENGTH_FLAG)
			{
				// extended header: the 16-bit length follows, then the payload
				payloadLength = (data[0x03] << 8) + data[0x04];
				pos = 0x05;
			}

			string str = GetPrintableMessage(data, pos, Math.Min(payloadLength, data.Length - pos));

			if(DiagnosticsReceived != null)
				DiagnosticsReceived(str);
		}

		/// <summary>
		/// Printable ASCII from 0x20 to 0x7E is kept; other bytes become space-padded hex. Example:
		/// bytes 0x4F 0x4B 0x0D give "OK 0D ".
		/// </summary>
		private string GetPrintableMessage(byte[] buffer, int start, int count)
		{
			StringBuilder sb = new StringBuilder(count);
			for (int i = start; i < start+count; i++)
			{
				char ic = (char)buffer[i];

				if (ic < ' ' || ic > '~')
				{
					sb.AppendFormat(" {0:X2} ", (byte)ic);
				}
				else
				{
					sb.AppendFormat("{0}", ic);
				}
			}

			return sb.ToString();
		}




		public override event global::Comms.Base.PacketReplyFailureDelegate PacketReplyFailure;


		#endregion Event Handlers

		#region QPolarPacketHandler KindaSortaDuplicates

		//
		//The code in here is used from the old packethandler base class
		//

		public Q04PlusPacketHandler(int timeout, int retries)
		{
			// Created stopped; StartTimer sets the interval and starts it for each send.
			m_timer = new System.Timers.Timer();
			m_timer.Enabled = false;
			m_timer.Elapsed += new System.Timers.ElapsedEventHandler(TimeoutTimerElapsed);

			Init();
		}

		public Q04PlusPacketHandler() : this(C_DefaultSendTimeout, C_DefaultRetries)
		{
		}

		~Q04PlusPacketHandler()
		{
		}

		private void Init()
		{
			_htPacketHandlers = new Hashtable();

			 // The key is the command as an int, matching the lookup in OnFrameReceived.
			 _htPacketHandlers.Add((int)FrameCommand.Q04_DIAGNOSTICS_STATUS, new PktHandler(OnDiagnosticsReceived));
		}

		//
		//Utility
		//
		public static ushort ReadUInt16(byte[] buffer, ref int pos)
		{
			// Big-endian: bytes 0x12 0x34 give 0x1234, and pos advances by 2.
			byte msb = buffer[pos++];
			byte lsb = buffer[pos++];
			return (ushort)((msb << 8) + lsb);
		}

		private void WriteUInt16(byte[] buffer, ref int pos, ushort val)
		{
			buffer[pos] = (byte)((val >> 8) & 0xFF);
			buffer[pos + 1] = (byte)(val & 0xFF);
			pos += 2;
		}

		/// <summary>
		/// Big-endian over 4 bytes, most significant first; pos advances by 4.
		/// </summary>
		public static uint ReadUInt32(byte[] buffer, ref int pos)
		{
			byte txt4 = buffer[pos++];
			byte txt3 = buffer[pos++];
			byte txt2 = buffer[pos++];
			byte txt1 = buffer[pos++];
			return (uint)((txt4 << 24) +
					(txt3 << 16) +
					(txt2 << 8) +
					txt1);
		}

		/// <summary>
		/// Writes the most significant byte first, matching ReadUInt32.
		/// </summary>
		private void WriteUInt32(byte[] buffer, ref int pos, uint val)
		{
			buffer[pos] = (byte)((val >> 24) & 0xFF);
			buffer[pos + 1] = (byte)((val >> 16) & 0xFF);
			buffer[pos + 2] = (byte)((val >> 8) & 0xFF);
			buffer[pos + 3] = (byte)(val & 0xFF);
			pos += 4;
		}


		/// <summary>
		/// Keeps only the upper-case letters: "Pacific Standard Time" gives "PST".
		/// </summary>
		private string TZNameToShortName(string TZName)
		{
			string TZShortName = string.Empty;
			for (int i = 0; i < TZName.Length; i++)
			{
				if (Char.IsUpper(TZName[i]))
				{
					TZShortName += TZName[i];
				}
			}
			return TZShortName;
		}

		#endregion

	}
}
