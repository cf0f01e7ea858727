/*
 * Shows a live, timestamped log of the serial traffic on one XL4 port, as raw hex or as text
 * decoded for that port's protocol. The packet handler raises an event for each monitored packet;
 * the handler keeps only packets whose header byte matches the selected port and collects them in
 * a shared buffer. The buffer is flushed into ProcessBuffer when the packet id changes, when the
 * buffer is full, or 250 ms after the last packet. ProcessBuffer picks a colour from the header
 * and either formats hex or dispatches to a per-protocol decoder before adding a list line. The
 * Start/Stop and decode buttons hold the running and display state in their own text, which the
 * status label and decode path read back.
 */
using System;
using System.Drawing;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Workbench.XL4
{
	public partial class frmDiagnostics : Form
	{
		/// <summary>
		/// Selects which port is monitored: it decides which header values IsDataForMe accepts and
		/// which monitor command is sent on start and stop.
		/// </summary>
		public enum PacketDiagnostics
		{
			NONE,
			RS232A,
			RS232B,
			RS485,
		}

		/// <summary>
		/// Upper bound on list lines; AddString drops the oldest line once the count passes it.
		/// </summary>
		private const Int32 MAX_LINES = 5000;
		/// <summary>
		/// The decode button's caption doubles as the display mode flag, so these two strings must
		/// stay distinct and match the comparisons in IsDecoded.
		/// </summary>
		private const String VIEWDECODED = "View Decoded";
		private const String VIEWRAW = "View Raw Hex";
		/// <summary>
		/// Compared against the byte at index 4 of a PLC packet in DecodePLC.
		/// </summary>
		private const Int32 PLC_STX = 0x02;
		private const Int32 PLC_ENQ = 0x05;
		private const Int32 PLC_ACK = 0x06;
		private const Int32 PLC_NAK = 0x15;
		/// <summary>
		/// Compared against the low nibble of byte 7 of a PLC packet.
		/// </summary>
		private const Int32 PLC_UREAD = 0x01;
		private const Int32 PLC_UWRITE = 0x08;
		/// <summary>
		/// Protocol name shown in the status label; set by SetProtocol and by each decode branch in
		/// DecodePacket.
		/// </summary>
		private String _decodedAs = String.Empty;
		private guiXL4 _parent;
		private Comms.XL4.XL4PacketHandler _packetHandler;
		private PacketDiagnostics _diagType = PacketDiagnostics.NONE;
		/// <summary>
		/// Device type configured on the chosen RS232 port; stays NOTCNFG for RS485 and for no
		/// port.
		/// </summary>
		private Comms.XL4.XL4PacketHandler.PortDeviceType _protocol;
		/// <summary>
		/// Collects consecutive packets so one log line covers a message split across several
		/// events; 1024 bytes is the most that can be held before a forced flush.
		/// </summary>
		private Byte[] _packetBuffer = new Byte[1024];
		/// <summary>
		/// Count of valid bytes in _packetBuffer; zero means empty, and the next packet is then
		/// stored with its 3-byte header.
		/// </summary>
		private Int32 _bufIndex = 0;
		/// <summary>
		/// Fires once when no packet has arrived for 250 ms and flushes the buffer; it is restarted
		/// on every accepted packet.
		/// </summary>
		private Timer _tmrInterchar;

		/// <summary>
		/// Sizes the columns and wires the inter-character timer and the handler's monitoring
		/// event; the form receives no packet data until SetDiagType starts monitoring.
		/// </summary>
		public frmDiagnostics(Workbench.XL4.guiXL4 Parent, Comms.XL4.XL4PacketHandler pktHandler)
		{
			InitializeComponent();
			ResizeColumns();
			_parent = Parent;
			_packetHandler = pktHandler;
			_tmrInterchar = new Timer();
			_tmrInterchar.Interval = 250;
			_tmrInterchar.Tick += new EventHandler(_tmrInterchar_Tick);
			_packetHandler.PacketMonitoringData += new Comms.XL4.PacketMonitoringDataDelegate(_packetHandler_PacketMonitoringData);
		}

		/// <summary>
		/// Stores the new port, restarts monitoring for it and sets the caption; when the port is
		/// unchanged only the protocol and decode button are refreshed.
		/// </summary>
		public void SetDiagType(PacketDiagnostics diagType)
		{
			if (diagType != _diagType)
			{
				_diagType = diagType;
				StopDiagnostics();
				StartDiagnostics();
				switch (diagType)
				{
					case PacketDiagnostics.RS232A:
						this.Text = "Packet Diagnostics: RS232 A";
						break;
					case PacketDiagnostics.RS232B:
						this.Text = "Packet Diagnostics: RS232 B";
						break;
					case PacketDiagnostics.RS485:
						this.Text = "Packet Diagnostics: RS485";
						break;
					default:
						this.Text = "Packet Diagnostics: No Port Selected";
						break;
				}
			}
			SetProtocol();
		}

		/// <summary>
		/// Resolves the port's device type and from it whether decoding is allowed. RS485 returns
		/// early with decoding enabled because DecodePacket decodes every RS485 packet as IPB
		/// without looking at the protocol. SDI12 switches straight to decoded view, since the
		/// button then reads "View Raw Hex" and IsDecoded returns true. Types that cannot be
		/// decoded force the raw hex view, so a disabled button is never left in decoded mode.
		/// </summary>
		private void SetProtocol()
		{
			// Get the protocol setting of the chosen port (if any)
			_protocol = Comms.XL4.XL4PacketHandler.PortDeviceType.NOTCNFG;
			switch (_diagType)
			{
				case PacketDiagnostics.RS485:
					btnDecode.Enabled = true;
					return;
				case PacketDiagnostics.RS232A:
					_protocol = _parent.GetRS232APortDeviceType();
					break;
				case PacketDiagnostics.RS232B:
					_protocol = _parent.GetRS232BPortDeviceType();
					break;
				case PacketDiagnostics.NONE:
					break;
			}
			switch (_protocol)
			{
				case Comms.XL4.XL4PacketHandler.PortDeviceType.NOTCNFG:
				case Comms.XL4.XL4PacketHandler.PortDeviceType.DNP3_MOXA:
					btnDecode.Enabled = false;
					break;
				case Comms.XL4.XL4PacketHandler.PortDeviceType.SDI12:
					btnDecode.Enabled = true;
					_decodedAs = "Plain Text";
					btnDecode.Text = VIEWRAW;
					UpdateStatusLabel();
					break;
				default:
					btnDecode.Enabled = true;
					break;
			}
			if (!btnDecode.Enabled)
			{
				btnDecode.Text = VIEWDECODED;
				UpdateStatusLabel();
			}
		}

		/// <summary>
		/// Sends the monitor-off command for the current port and sets the button to "Start";
		/// btnStop_Click and UpdateStatusLabel read that text back as the stopped state.
		/// </summary>
		public void StopDiagnostics()
		{
			switch (_diagType)
			{
				case PacketDiagnostics.RS232A:
					_packetHandler.SendMonitorRS232A(false);
					break;
				case PacketDiagnostics.RS232B:
					_packetHandler.SendMonitorRS232B(false);
					break;
				case PacketDiagnostics.RS485:
					_packetHandler.SendMonitorRS485(false);
					break;
			}
			btnStop.Text = "Start";
		}

		/// <summary>
		/// Sends the monitor-on command for the current port; any other value resets the port to
		/// NONE and leaves the form in the stopped state.
		/// </summary>
		private void StartDiagnostics()
		{
			switch (_diagType)
			{
				case PacketDiagnostics.RS232A:
					_packetHandler.SendMonitorRS232A(true);
					btnStop.Text = "Stop";
					break;
				case PacketDiagnostics.RS232B:
					_packetHandler.SendMonitorRS232B(true);
					btnStop.Text = "Stop";
					break;
				case PacketDiagnostics.RS485:
					_packetHandler.SendMonitorRS485(true);
					btnStop.Text = "Stop";
					break;
				default:
					_diagType = PacketDiagnostics.NONE;
					btnStop.Text = "Start";
					break;
			}
			SetProtocol();
			UpdateStatusLabel();
		}

		/// <summary>
		/// Adds one line, with the time in the first column and the entry in the second. Empty
		/// entries are dropped, so decoders that return an empty string add no line.
		/// </summary>
		public void AddString(String entry, Color col)
		{
			if (entry.Length == 0)
				return;
			String timeStamp = System.DateTime.Now.ToString("HH:mm:ss.fff");
			ListViewItem lvi = new ListViewItem(timeStamp);
			// The time column uses a darker shade of the entry colour, which is why
			// UseItemStyleForSubItems must be false for both colours to show.
			lvi.ForeColor = DarkenColor(col);
			lvi.SubItems.Add(entry);
			lvi.SubItems[1].ForeColor = col;
			lvi.UseItemStyleForSubItems = false;
			lvViewer.Items.Add(lvi);
			// Only one line is removed per call, which keeps the count at MAX_LINES because each
			// call adds exactly one line.
			if (lvViewer.Items.Count > MAX_LINES)
				lvViewer.Items.RemoveAt(0);
			lvViewer.EnsureVisible(lvViewer.Items.Count -1);
		}

		/// <summary>
		/// Extends the text of the newest line instead of adding a line; it does nothing when the
		/// list is empty.
		/// </summary>
		public void AppendString(String entry)
		{
			if (lvViewer.Items.Count == 0)
				return;
			ListViewItem lvi = lvViewer.Items[lvViewer.Items.Count - 1];
			lvi.SubItems[1].Text += entry;
		}

		private void frmDiagnostics_Resize(object sender, EventArgs e)
		{
			ResizeColumns();
		}

		/// <summary>
		/// The time column is fixed at 80 pixels and the text column takes the rest less a vertical
		/// scrollbar. For example, a 706-pixel list with a 17-pixel scrollbar gives a 605-pixel
		/// text column.
		/// </summary>
		private void ResizeColumns()
		{
			lvViewer.Columns[0].Width = 80;
			lvViewer.Columns[1].Width = lvViewer.Width - 84 - System.Windows.Forms.SystemInformation.VerticalScrollBarWidth;
		}

		/// <summary>
		/// Runs for each monitored packet and accumulates the packets of one message. Byte 2 of
		/// each packet is a header value: its high bits pick the port, its low nibble serves as the
		/// packet id, and its low bits pick the colour.
		/// </summary>
		private void _packetHandler_PacketMonitoringData(Byte[] rawData)
		{
			// Modbus RTU and DNP3 have breaks (absence of data) between chars of up to 0.1 seconds
			// apparently, so buffer packets together and process them 250 ms after receiving the
			// last packet
			if (rawData == null || rawData.GetLength(0) < 3)
				return;
			if (IsDataForMe(rawData[2]))
			{
				// The timer is stopped while the buffer changes, so a tick cannot flush
				// half-updated data; it is started again at the end.
				_tmrInterchar.Stop();
				if (_bufIndex != 0)
				{
					// If the packet id changes, process the buffer immediately
					if ((_packetBuffer[2] & 0x0F) != (rawData[2] & 0x0F))
					{
						ProcessBuffer();
						_bufIndex = 0;
					}
				}
				// If there is a standard packet header, chop it off and stick this packet in the buffer
				Int32 start = 3;
				Int32 length = rawData.GetLength(0) - 3;
				// If the packet will not fit in the remaining buffer space, process the buffer first
				if ((_bufIndex != 0) && (_bufIndex + length > _packetBuffer.Length))
				{
					ProcessBuffer();
					_bufIndex = 0;
				}
				// However, If buffer is empty, just put the full packet (including header) in the buffer
				if (_bufIndex == 0)
				{
					start = 0;
					length = rawData.GetLength(0);
				}
				// Only a packet too large for an empty buffer gets here and is cut to fit. For
				// example, a 1500-byte packet keeps its first 1024 bytes.
				if (length > _packetBuffer.Length - _bufIndex)
					length = _packetBuffer.Length - _bufIndex;
				Buffer.BlockCopy(rawData, start, _packetBuffer, _bufIndex, length);
				_bufIndex += length;
				_tmrInterchar.Start();
			}
		}

		/// <summary>
		/// Flushes the buffer once the line has been quiet for a full interval.
		/// </summary>
		private void _tmrInterchar_Tick(object sender, EventArgs e)
		{
			_tmrInterchar.Stop();
			if (_bufIndex != 0)
			{
				ProcessBuffer();
				_bufIndex = 0;
			}
		}

		/// <summary>
		/// Copies the valid part of the buffer and formats it as one log line. Byte 2 always exists
		/// because the first packet in the buffer has at least 3 bytes and keeps its header.
		/// </summary>
		private void ProcessBuffer()
		{
			// Take the recieved packets in the buffer, process them, and dump the result to the
			// diagnostic window
			Byte[] rawData = new Byte[_bufIndex];
			Buffer.BlockCopy(_packetBuffer, 0, rawData, 0, _bufIndex);
			Color col = DecodeColor(rawData[2]);
			String fmtString;
			Boolean decodeError = false;
			if (IsDecoded())
			{
				// Decoders index fixed offsets; a packet too short for them throws
				// IndexOutOfRangeException, which is caught here and shown as a red decode error.
				try
				{
					fmtString = DecodePacket(rawData, out decodeError);
				}
				catch (IndexOutOfRangeException)
				{
					decodeError = true;
					fmtString = "Decode Error: packet too short";
				}
			}
			else
				fmtString = DataToHex(rawData, 3);
			// A decode error overrides the direction colour, so failed decodes show in the
			// legend's error colour.
			if (decodeError)
				col = Color.Red;
			AddString(fmtString, col);
		}

		/// <summary>
		/// Masks off the low three bits of the header value and compares the rest with the port's
		/// values. For example, 0xB3 &amp; 0xF8 = 0xB0 and 0xBD &amp; 0xF8 = 0xB8, so both are
		/// RS232A; with no port selected nothing matches.
		/// </summary>
		private Boolean IsDataForMe(Byte dataType)
		{
			switch (_diagType)
			{
				case PacketDiagnostics.RS232A:
					if (((dataType & 0xF8) == 0xB0) ||
					  ((dataType & 0xF8) == 0xB8))
						return true;
					break;
				case PacketDiagnostics.RS232B:
					if ((dataType & 0xF8) == 0xA8)
						return true;
					break;
				case PacketDiagnostics.RS485:
					if ((dataType & 0xF8) == 0xA0)
						return true;
					break;
			}
			return false;
		}

		/// <summary>
		/// Picks a decoder for a buffered packet and also sets _decodedAs for the status label.
		/// Packets with header bit 0x04 set, shown grey in the legend, are always shown as hex.
		/// </summary>
		private String DecodePacket(Byte[] rawData, out Boolean decodeError)
		{
			decodeError = false;
			if ((rawData[2] & 0x04) == 0x04)
				return DataToHex(rawData, 3);
			// IPB on RS485 is easy to notice, but doesn't have message to specify the protocol
			if (_diagType == PacketDiagnostics.RS485)
			{
				_decodedAs = "IPB";
				UpdateStatusLabel();
				return DecodeIPB(rawData);
			}
			switch (_protocol)
			{
				case Comms.XL4.XL4PacketHandler.PortDeviceType.PLCMOD:
					_decodedAs = "PLC";
					UpdateStatusLabel();
					return DecodePLC(rawData);
				case Comms.XL4.XL4PacketHandler.PortDeviceType.DNP3:
					_decodedAs = "DNP3";
					UpdateStatusLabel();
					// Decodes the link frame that starts at index 3.
					String resultDNP3 = DecodeDNP3(rawData, 3, out decodeError);

					// When the first frame has length byte 5 and control byte 0, it fills indexes
					// 3 to 12. Its line is added here with its own colour, and the result returned
					// is the decode of a second frame starting at index 13.
					if (rawData.GetLength(0) > 15 && rawData[5] == 0x05 && rawData[6] == 0)
					{
						System.Console.WriteLine(DataToHex(rawData, 3));
						Color col = DecodeColor(rawData[2]);
						if (decodeError)
							col = Color.Red;
						AddString(resultDNP3, col);
						return DecodeDNP3(rawData, 13, out decodeError);
					}
					return resultDNP3;

				case Comms.XL4.XL4PacketHandler.PortDeviceType.MODBUS:
					_decodedAs = "Modbus Slave";
					UpdateStatusLabel();
					// The two Modbus modes set rxData from header bit 0x02 with opposite senses,
					// so the request/reply choice in DecodeModbus is flipped between slave and
					// master.
					return DecodeModbus(rawData, false, (rawData[2] & 0x02) != 0x00, out decodeError);
				case Comms.XL4.XL4PacketHandler.PortDeviceType.MODBUS_SLAVELOOP:
					_decodedAs = "Modbus Master";
					UpdateStatusLabel();
					return DecodeModbus(rawData, true, (rawData[2] & 0x02) == 0x00, out decodeError);
				case Comms.XL4.XL4PacketHandler.PortDeviceType.MODEM:
				case Comms.XL4.XL4PacketHandler.PortDeviceType.EM770W:
				case Comms.XL4.XL4PacketHandler.PortDeviceType.VELLAZA_TELIT:
					// On modem ports, payloads that start like AT commands are shown as text; all
					// other data is decoded as the packet protocol.
					if (IsATCommand(rawData))
					{
						_decodedAs = "Plain Text";
						UpdateStatusLabel();
						return DecodePlainText(rawData);
					}
					_decodedAs = "DATRAN VellaZa Comms";
					UpdateStatusLabel();
					return DecodeDATRANComms(rawData);
				case Comms.XL4.XL4PacketHandler.PortDeviceType.SDI12:
					_decodedAs = "Plain Text";
					UpdateStatusLabel();
					return DecodePlainText(rawData);
				case Comms.XL4.XL4PacketHandler.PortDeviceType.NOTCNFG:
					return DataToHex(rawData, 3);
				default:
					_decodedAs = "DATRAN VellaZa Comms";
					UpdateStatusLabel();
					return DecodeDATRANComms(rawData);
			}
		}

		/// <summary>
		/// Bits are checked in order, so the lowest set bit wins. For example, 0x03 gives blue and
		/// 0x06 gives green; if none of the low three bits is set the result is red. These colours
		/// match the legend panels for Transmit, Receive, Wrong Addr and Error.
		/// </summary>
		private Color DecodeColor(Byte colByte)
		{
			if ((colByte & 0x01) != 0)
				return Color.Blue;
			if ((colByte & 0x02) != 0)
				return Color.Green;
			if ((colByte & 0x04) != 0)
				return Color.Gray;
			return Color.Red;
		}

		/// <summary>
		/// Takes 32 off each channel and stops at zero. For example, blue (0,0,255) becomes
		/// (0,0,223) and black stays black. Alpha is not passed on, so the result is opaque.
		/// </summary>
		private Color DarkenColor(Color col)
		{
			return Color.FromArgb(Math.Max(col.R - 32, 0), Math.Max(col.G - 32, 0), Math.Max(col.B - 32, 0));
		}

		/// <summary>
		/// Writes bytes from offset to the end as two-digit uppercase hex separated by spaces. For
		/// example, payload bytes 0x01 and 0xAB give "01 AB"; an array no longer than offset gives
		/// an empty string.
		/// </summary>
		private String DataToHex(Byte[] rawData, Int32 offset)
		{
			String result = "";
			for (Int32 i = offset; i < rawData.Length; i++)
			{
				if (result.Length > 0)
					result += " ";
				result += String.Format("{0:X02}", rawData[i]);
			}

			return result;
		}

		/// <summary>
		/// Closing by the user only hides the form and stops monitoring, so the same instance and
		/// its log can be shown again.
		/// </summary>
		private void frmDiagnostics_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Monitoring stops on every close; only a close started by the user is turned into a
			// hide.
			StopDiagnostics();
			if (e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true;
				this.Hide();
			}
		}

		private void btnClear_Click(object sender, EventArgs e)
		{
			lvViewer.Items.Clear();
		}

		/// <summary>
		/// Copies every line as the time, two spaces, the text and CRLF. A clipboard failure is
		/// only written to debug output and nothing reaches the user.
		/// </summary>
		private void btnCopy_Click(object sender, EventArgs e)
		{
			if (lvViewer.Items.Count == 0)
				return;
			String allLines = "";
			for (Int32 i = 0; i < lvViewer.Items.Count; i++)
				allLines += String.Format("{0}  {1}\r\n", lvViewer.Items[i].Text, lvViewer.Items[i].SubItems[1].Text);
			try
			{
				Clipboard.SetText(allLines);
			}
			catch (Exception x)
			{
				System.Diagnostics.Debug.WriteLine(String.Format("Exception On Clipboard.SetText: {0}", x.Message));
			}
		}

		/// <summary>
		/// The button text is the running flag: "Stop" means running. The marker line is added
		/// before restart and after stop, so it falls outside the monitored traffic.
		/// </summary>
		private void btnStop_Click(object sender, EventArgs e)
		{
			if (btnStop.Text == "Stop")
			{
				StopDiagnostics();
				AddString("Diagnostics Stopped", Color.Black);
			}
			else
			{
				AddString("Diagnostics Restarted", Color.Black);
				StartDiagnostics();
			}
			UpdateStatusLabel();
		}

		/// <summary>
		/// The mode is read from the decode button: while it offers "View Decoded", the log is raw.
		/// A toggle only affects packets processed afterwards.
		/// </summary>
		private Boolean IsDecoded()
		{
			return (btnDecode.Text != VIEWDECODED);
		}

		/// <summary>
		/// Builds the text from the decode button, _decodedAs and the Start/Stop button, so it must
		/// be called again after any of them changes.
		/// </summary>
		private void UpdateStatusLabel()
		{
			String result = "Displaying ";
			if (IsDecoded())
				if (_decodedAs.Length == 0)
					result += "decoded";
				else
					result += "decoded (as " + _decodedAs + ")";
			else
				result += "raw hex";
			result += String.Format(". Status {0}.", (btnStop.Text == "Stop") ? "running" : "stopped");
			lblStatus.Text = result;
		}

		private void btnDecode_Click(object sender, EventArgs e)
		{
			if (IsDecoded())
				btnDecode.Text = VIEWDECODED;
			else
				btnDecode.Text = VIEWRAW;
			UpdateStatusLabel();
		}

		/// <summary>
		/// Checks the first two payload bytes (indexes 3 and 4); packets with fewer than 5 bytes
		/// are never treated as AT commands.
		/// </summary>
		private Boolean IsATCommand(Byte[] rawData)
		{
			if (rawData.GetUpperBound(0) < 4)
				return false;
			if (rawData[3] == '\r' && rawData[4] == '\n')		// Some commands begin \r\nAT
				return true;
			if (rawData[3] == 'A' && rawData[4] == 'T')
				return true;
			return false;
		}

		/// <summary>
		/// Names an IPB message from a command byte whose position depends on byte 8: 14 when it
		/// equals 0x37, otherwise 10. Module addresses are then appended from bytes 9 (source) and
		/// 7 (destination). Short packets throw out-of-range errors, which ProcessBuffer catches.
		/// </summary>
		private String DecodeIPB(Byte[] rawData)
		{
			String result = "";
			// Determine start of data
			Int32 pktStart = (rawData[8] == 0x37) ? 14 : 10;
			switch ((Int32)rawData[pktStart])
			{
				case 0x02:
				case 0x05:
					result = "Poll Module";
					break;
				case 0x03:
					result = "Rmt Poll Fail";
					break;
				case 0x04:
					result = "Poll Slave";
					break;
				case 0x06:
					result = "Q50:Cos Data";
					break;
				case 0x07:
					result = "MIS:Poll";
					break;
				case 0x08:
					result = "MIS:Poll Response";
					break;
				case ' ':
					result = "Poll Modem";
					break;
				case '!':
					result = "Base Rx Data";
					break;
				case '"':
					result = "Dial Base";
					break;
				case '$':
					result = "Reset Modem";
					break;
				case '%':
					result = "Init Modem";
					break;
				case 'I':
					switch (rawData[13])
					{
						case 0x00:
							result = "Base Station:Q25 MOB Change";
							break;
						case 0x01:
							result = String.Format("Base Station:Q25 Defect {0}{1}{2}", (Char)(rawData[14]), (Char)(rawData[15]), (Char)(rawData[16]));
							break;
						default:
							result = "Base Station:Datagram";
							break;
					}
					break;
				case 'J':
					// Prints the bytes from index 13 up to (not including) index byte12 + 4 as
					// characters. For example, a byte 12 of 12 prints indexes 13 to 15.
					result = "IPB Diagnostics: ";
					result += String.Format("Type={0:X2}, Addr={1}, ", rawData[8], rawData[9]);
					for (Int32 i = 13; i < rawData[12] + 4; i++)
						result += (Char)rawData[i];
					break;
				case 'i':
					result = "Base Station: ACK";
					break;
				case 'C':
					result = "COS Msg";
					break;
				case 'A':
					result = "COS Ack";
					break;
				case 'N':
					result = "TCOS Msg";
					break;
				case 'n':
					result = "TCOS Ack";
					break;
				case 'E':
					result = "Upload DG";
					break;
				case 'e':
					result = "Upload DG Ack";
					break;
				case 'G':
					result = "Req TZone";
					break;
				case 'g':
					result = "Send TZone";
					break;
				case 'H':
					result = "Setup TZone";
					break;
				case 'h':
					result = "TZone Ack";
					break;
				case 'K':
					result = "Load DLP";
					break;
				case 'k':
					result = "Load DLP Ack";
					break;
				case 'O':
					result = "Req IO Data";
					break;
				case 'o':
					result = "Send IO Data";
					break;
				case 'P':
					result = "Poll Resp";
					break;
				case 'R':
					result = "Req Data";
					break;
				case 'T':
					result = "Set Phone Number";
					break;
				case 't':
					result = "Phone Number Ack";
					break;
				case 'Z':
					result = "Clear DLP";
					break;
				case 'z':
					result = "Clear DLP Ack";
					break;
				case 'W':
					result = "Set Time Data";
					break;
				case 'w':
					result = "Time Data Ack";
					break;
				case 'd':
					result = "DG Block Ack";
					break;
				default:
					result = "Unknown";
					break;
			}
			result += String.Format(" [Module Addr: {0} To {1}]", rawData[9], rawData[7]);

			return result;
		}

		/// <summary>
		/// Names a PLC message from the byte at index 4 and, for STX frames, from the low nibble of
		/// byte 7. Bit 0x40 of byte 7 marks a reply.
		/// </summary>
		private String DecodePLC(Byte[] rawData)
		{
			_decodedAs = "PLC";
			String result = "";
			Int32 modBusAddr = 0;
			switch (rawData[4])
			{
				case PLC_STX:
					switch ((rawData[7] & 0x0F))
					{
						case PLC_UREAD:
							if ((rawData[7] & 0x40) != 0)
								result = "Unprotected Read Data";
							else
							{
								// The address is little-endian. For example, bytes 0x10 and 0x02
								// give 16 + 2 * 256 = 528.
								modBusAddr = rawData[11] + (256 * rawData[12]);
								result = String.Format("Unprotected Read (Addr={0}) SZ={1}", modBusAddr, rawData[13]);
							}
							break;
						case PLC_UWRITE:
							if ((rawData[7] & 0x40) != 0)
								result = "Unprotected Write Response";
							else
							{
								modBusAddr = rawData[11] + (256 * rawData[12]);
								result = String.Format("Unprotected Write(Addr={0})", modBusAddr);
							}
							break;
						default:
							result = "Unknown Command";
							break;
					}
					break;
				case PLC_ENQ:
					result = "Enq";
					break;
				case PLC_ACK:
					result = "Ack";
					break;
				case PLC_NAK:
					result = "Nak";
					break;
				default:
					result = "Unknown Message";
					break;
			}
			return result;
		}

		/// <summary>
		/// Formats one Modbus PDU with the unit address at index 3 plus offset and the function at
		/// index 4 plus offset. rxData selects the request format, which reads a start address and
		/// a count; otherwise a reply label is used. All exceptions are caught here and reported as
		/// a red "Unknown Exception" line, so they never reach ProcessBuffer.
		/// </summary>
		private String DecodeModbus(Byte[] rawData, Boolean slaveLoop, Boolean rxData, out Boolean decodeError)
		{
			String result = "";
			Int32 protocolOffset = 0;
			decodeError = false;
			try
			{
				// If the lookup does not return a port function of the expected type, the "as"
				// cast yields null and the member access throws into the catch below.
				Comms.XL4.XL4PacketHandler.ModbusProtocol modProtocol = Comms.XL4.XL4PacketHandler.ModbusProtocol.ASCII;
				if (_protocol == Comms.XL4.XL4PacketHandler.PortDeviceType.MODBUS)
				{
					modProtocol = (_parent.PortFunctionFromId(Comms.XL4.XL4PacketHandler.PortDeviceType.MODBUS) as portFnModbusSlave).ModbusProtocol;
				}
				else
				{
					modProtocol = (_parent.PortFunctionFromId(Comms.XL4.XL4PacketHandler.PortDeviceType.MODBUS_SLAVELOOP) as portFnModbusMaster).ModbusProtocol;
				}

				if ((slaveLoop) && ((modProtocol == Comms.XL4.XL4PacketHandler.ModbusProtocol.TCP)))
				{
					// Slave loop is unique in that we do not know if we are a master or slave (in COM3)
					// since we see the message to and from the slave. COM3 comms are sent with 
					// a fixed addr:0 length:0 header (3 bytes)
					if (rxData)
						protocolOffset = 6;
				}

				// Needs at least 6 + protocolOffset bytes. Longer fields further on, such as the
				// quantity, can still be out of range and end in the catch.
				if (rawData.GetUpperBound(0) < (5 + protocolOffset))
				{
					decodeError = true;
					return "Decode Error: packet too short";
				}

				result = "Addr: " + rawData[3 + protocolOffset] + ", ";
				switch (rawData[4 + protocolOffset])
				{
					case 0x01:
						if (rxData)
						{
							// Register addresses are big-endian and shown one-based, and the
							// custom format adds the leading digit. For example, bytes 0x00 0x00
							// give 1, which "{0:40000}" prints as "40001" and "{0:00000}" as
							// "00001".
							Int32 startAddress = ((rawData[5 + protocolOffset] * 256) + rawData[6 + protocolOffset]) + 1;
							Int32 numberOfDigitals = ((rawData[7 + protocolOffset] * 256) + rawData[8 + protocolOffset]);
							result += String.Format("Read Coils Request (Cmd 1). Modbus Addr:{0:00000}, Quantity:{1}, =RTU Modbus DI:{2}", startAddress, numberOfDigitals, startAddress);
						}
						else
							result += "Read Coil Reply Values";
						break;
					case 0x02:
						if (rxData)
						{
							Int32 startAddress = ((rawData[5 + protocolOffset] * 256) + rawData[6 + protocolOffset]) + 1;
							Int32 numberOfDigitals = ((rawData[7 + protocolOffset] * 256) + rawData[8 + protocolOffset]);
							result += String.Format("Read Discrete Input Request (Cmd 2). Modbus Addr:{0:10000}, Quantity:{1}, =RTU Modbus {2}:{3}", startAddress, numberOfDigitals, slaveLoop ? "DI" : "DO", startAddress);
						}
						else
							result += "Read Discrete Inputs Reply";
						break;
					case 0x03:
						if (rxData)
						{
							Int32 startAddress = ((rawData[5 + protocolOffset] * 256) + rawData[6 + protocolOffset])  + 1;
							Int32 numberOfRegs = ((rawData[7 + protocolOffset] * 256) + rawData[8 + protocolOffset]);
							result += String.Format("Read Holding Registers Request (Cmd 3). Modbus Addr:{0:40000}, Quantity:{1}, =RTU Modbus AI:{2}", startAddress, numberOfRegs, startAddress);
						}
						else
							result += "Read Holding Registers Reply";
						break;
					case 0x04:
						if (rxData)
						{
							Int32 startAddress = ((rawData[5 + protocolOffset] * 256) + rawData[6 + protocolOffset]) + 1;
							Int32 numberOfRegs = ((rawData[7 + protocolOffset] * 256) + rawData[8 + protocolOffset]);
							result += String.Format("Read Input Register Request (Cmd 4). Modbus Addr:{0:30000}, Quantity:{1}, =RTU Modbus {2}:{3}", startAddress, numberOfRegs, slaveLoop ? "AI" : "AO", startAddress);
						}
						else
							result += "Read Input Registers Reply";
						break;
					case 0x05:
						if (rxData)
						{
							Int32 outputAddr = ((rawData[5 + protocolOffset] * 256) + rawData[6 + protocolOffset]) + 1;
							// A coil is shown "On" only when the high value byte is 0xFF; any
							// other value reads as "Off".
							String outputValue = ((rawData[7 + protocolOffset] == 0xFF) ? "On" : "Off");
							result += String.Format("Write Single Coil (Cmd 5). Modbus Addr:{0:00000}, Value:{1}, =RTU Modbus DI:{2}", outputAddr, outputValue, outputAddr);
						}
						else
							result += "Write Single Coil Ack";
						break;
					case 0x06:
						if (rxData)
						{
							Int32 outputAddr = ((rawData[5 + protocolOffset] * 256) + rawData[6 + protocolOffset]) + 1;
							Int32 outputValue = (rawData[7 + protocolOffset] * 256) + rawData[8 + protocolOffset];
							result += String.Format("Write Single Register (Cmd 6). Modbus Addr:{0:40000}, Value:{1}, =RTU Modbus AI:{2}", outputAddr, outputValue, outputAddr);
						}
						else
							result += "Write Single Register Ack";
						break;
					case 0x0F:
						if (rxData)
						{
							Int32 outputAddr = ((rawData[5 + protocolOffset] * 256) + rawData[6 + protocolOffset]) + 1;
							Int32 quantity = (rawData[7 + protocolOffset] * 256) + rawData[8 + protocolOffset];
							result += String.Format("Write Multiple Coils (Cmd 15). Modbus Addr:{0:00000}, Quantity:{1}, =RTU Modbus {2}:{3}", outputAddr, quantity, slaveLoop ? "DO" : "DI", outputAddr);
						}
						else
							result += "Write Multiple Coils Ack";
						break;
					case 0x10:
						if (rxData)
						{
							Int32 outputAddr = ((rawData[5 + protocolOffset] * 256) + rawData[6 + protocolOffset]) + 1;
							Int32 quantity = (rawData[7 + protocolOffset] * 256) + rawData[8 + protocolOffset];
							result += String.Format("Write Multiple Registers (Cmd 16). Modbus Addr:{0:40000}, Quantity:{1}, =RTU Modbus {2}:{3}", outputAddr, quantity, slaveLoop ? "AO" : "AI", outputAddr);
						}
						else
							result += "Write Multiple Registers Ack";
						break;
					default:
						// A function byte with its high bit set is an exception reply. For
						// example, 0x83 prints "(Cmd 3)" and the next byte picks the error text,
						// with any code above 3 reported as slave device failure. Both these and
						// unknown functions are flagged as errors.
						if ((rawData[4 + protocolOffset] & 0x80) != 0)
						{
							result += String.Format("(Cmd {0}) ", (Int32)rawData[4 + protocolOffset] & 0x7F);
							switch (rawData[5 + protocolOffset])
							{
								case 1:
									result += "Error: unsupported function code";
									break;
								case 2:
									result += "Error: data request out of range";
									break;
								case 3:
									result += "Error: invalid data value";
									break;
								default:
									result += "Error: slave device failure";
									break;
							}
						}
						else
							result += String.Format("Unknown Command:{0}", (Int32)rawData[4 + protocolOffset]);
						decodeError = true;
						break;
				}
			}
			catch (Exception x)
			{
				System.Diagnostics.Debug.WriteLine(String.Format("Exception on frmDiagnostics.DecodeModbus: {0}", x.Message));
				decodeError = true;
				result = "Decode Error: Unknown Exception";
			}
			return result;
		}

		/// <summary>
		/// Converts the payload after the 3-byte header to ASCII and makes CR and LF visible as
		/// "[CR]" and "[LF]". Packets of 4 bytes or fewer return an empty string and so add no
		/// line.
		/// </summary>
		private String DecodePlainText(Byte[] rawData)
		{
			// Includes AT commands, SDI_12
			if (rawData.GetUpperBound(0) <= 3)
				return "";
			String result = Encoding.ASCII.GetString(rawData, 3, rawData.GetLength(0) - 3);
			result = result.Replace("\n", "[LF]");
			result = result.Replace("\r", "[CR]");
			return result;
		}

		/// <summary>
		/// Skips 0xFF sync bytes after the header, then one 0x00 if present. It reads the address
		/// two bytes past that point and the command three bytes past it. For example, with payload
		/// FF FF a b c 'C', the scan stops at index 5, the address is c at index 7 and the command
		/// is 'C' at index 8.
		/// </summary>
		private String DecodeDATRANComms(Byte[] rawData)
		{
			String result = "";
			Int32 scan;
			// Scan ahead past the sync sequence of 0xFF's
			for (scan = 3; ((scan < rawData.GetUpperBound(0)) && (rawData[scan] == 0xFF)); scan++)
			{
				// Do nothing here, just run to the end of the loop
			}
			// Not found
			if (scan >= rawData.GetLength(0))
				return "Error: No Sync Found....";
			// If we see an extra 00, skip it, this indicates a command encapsulated within a messge
			if (rawData[scan] == 0x00)
				scan++;
			// Is there a command byte? Also need to confirm addr for sync found within a message above
			if (rawData.GetUpperBound(0) < scan + 3)
				return "Error: Can't find command byte";

			Byte cmd = rawData[scan + 3];
			switch ((Int32)cmd)
			{
				case 'B':
					result = "CDMA/GPRS Heartbeat";
					break;
				case 'C':
					result = "COS Msg";
					break;
				case 'A':
					result = "COS Ack";
					break;
				case 'N':
					result = "TCOS Msg";
					break;
				case 'n':
					result = "TCOS Ack";
					break;
				case 'E':
					result = "Upload DG";
					break;
				case 'e':
					result = "Upload DG Ack";
					break;
				case 'G':
					result = "Req TZone";
					break;
				case 'g':
					result = "Send TZone";
					break;
				case 'H':
					result = "Setup TZone";
					break;
				case 'h':
					result = "TZone Ack";
					break;
				case 'I':
					result = "Routed DG";
					break;
				case 'i':
					result = "Routed DG Ack";
					break;
				case 'K':
					// Some commands read one or two more bytes past the command; a packet that
					// ends early throws, and ProcessBuffer shows it as too short.
					result = String.Format("Load DLP {0}", rawData[scan+4]);
					break;
				case 'k':
					result = String.Format("Load DLP Ack {0}", rawData[scan + 4]);
					break;
				case 'O':
					result = "Req IO Data";
					break;
				case 'o':
					result = "Send IO Data";
					break;
				case 'P':
					result = "Poll Resp";
					break;
				case 'R':
					result = "Req Data";
					break;
				case 'S':
					switch (rawData[scan + 4])
					{
						case 0x01:
							result = "Fixed Status Request";
							break;
						case 0x02:
							result = "Variable Status Request";
							break;
						case 0x05:
							result = (rawData[scan + 5] == 0x00) ? "DLP Disable Request" : "DLP Enable Request";
							break;
						case 0x06:
							result = (rawData[scan + 5] == 0x00) ? "Data Logging Disable Request" : "Data Logging Enable Request";
							break;
						case 0x07:
							result = (rawData[scan + 5] == 0x00) ? "COS Disable Request" : "COS Enable Request";
							break;
						case 0x08:
							result = "Force Reset Request";
							break;
						default:
							result = "Unknown System Command";
							break;

					}
					break;
				case 's':
					switch (rawData[scan + 4])
					{
						case 0x01:
							result = "Fixed Status Response";
							break;
						case 0x02:
							result = "Variable Status Response";
							break;
						case 0x05:
							result = "DLP Change Response";
							break;
						case 0x06:
							result = "Data Logging Change Response";
							break;
						case 0x07:
							result = "COS Change Response";
							break;
						default:
							result = "Unknown System Command";
							break;
					}
					break;
				case 'T':
					result = "Set Phone Number";
					break;
				case 't':
					result = "Phone Number Ack";
					break;
				case 'Z':
					result = "Clear DLP";
					break;
				case 'z':
					result = "Clear DLP Ack";
					break;
				case 'W':
					result = "Set Time Data";
					break;
				case 'w':
					result = "Time Data Ack";
					break;
				case 'd':
					result = "Datagram Bulk Ack";
					break;
				default:
					result = "Unknown Command";
					break;
			}
			result += String.Format(" (Addr={0})", rawData[scan + 2]);
			return result;
		}

		/// <summary>
		/// Decodes one link frame starting at pktOffset. It checks the 0x05 0x64 sync and a 10-byte
		/// minimum, then reads the control byte at +3 (DIR 0x80, PRM 0x40, function in the low
		/// nibble). Next come two little-endian addresses at +4 and +6. A length byte at +2 above 5
		/// means application data follows, so the application function at +12 and further bytes are
		/// decoded.
		/// </summary>
		private String DecodeDNP3(Byte[] rawData, Int32 pktOffset, out Boolean decodeError)
		{
			String result = "";
			decodeError = false;
			// There must be at least 2 bytes for the sync sequence
			if (rawData.GetLength(0) < pktOffset + 2)
			{
				decodeError = true;
				return "Error: Packet too short for Sync: " + DataToHex(rawData, pktOffset);
			}
			// It is ok to not find the sync sequence since DNP3 doesn't require break bytes
			if ((rawData[pktOffset] != 0x05) || (rawData[pktOffset + 1] != 0x64))
				return String.Empty;
			// There must be at least 10 bytes for an link layer message, 
			if (rawData.GetLength(0) < (pktOffset + 10))
			{
				decodeError = true;
				return "Error: Packet too short for DLL: " + DataToHex(rawData, pktOffset);
			}
			Int32 DIR = (rawData[pktOffset + 3] & 0x80) == 0x80 ? 1: 0;
			Int32 PRM = (rawData[pktOffset + 3] & 0x40) == 0x40 ? 1: 0;
			Int32 FC = (rawData[pktOffset + 3] & 0x0F);
			Int32 pktSrc = rawData[pktOffset + 4] + (rawData[pktOffset + 5] * 256);
			Int32 pktDest = rawData[pktOffset + 6] + (rawData[pktOffset + 7] * 256);

			String strDir;
			// DIR picks the arrow direction and which address is shown on the master side.
			if (DIR == 1)
				strDir = string.Format("M ({0}) -->> S ({1})", pktDest, pktSrc);
			else
				strDir = string.Format("M ({0}) <<-- S ({1})", pktSrc, pktDest);

			result = String.Format("{0}; PRM:{1}; FC:{2}", strDir, PRM, FC);
			result = result + "; " + DNP3DecodeFunctionCode(PRM, FC);
			// Is there an app layer as well?
			if (rawData[pktOffset + 2] > 5)
			{
				Int32 appFC = rawData[pktOffset + 12];
				result = result + "; " + DNP3DecodeAppFunctionCode(appFC);
				// When DIR is clear, the two bytes after the application function are shown as IIN
				// flags. Any bit set in the second byte flags the line as an error, shown in red.
				if (DIR == 0)
				{
					Int32 iinLsb = rawData[pktOffset + 13];
					Int32 iinMsb = rawData[pktOffset + 14];
					String iin = DNP3DecodeIIN(iinLsb, iinMsb);
					if (iinMsb != 0)
					{
						decodeError = true;
					}
					if (!String.IsNullOrEmpty(iin))
					{
						result += string.Format("; IIN={0}", iin);
					}
				}
				switch (appFC)
				{
					case 0x01: // Read
					case 0x02: // Write
					case 0x03: // Select
					case 0x04: // Operate
					case 0x05: // Direct Operate
					case 0x06: // Direct Operate - No Response
						result = result + " " + DNP3DecodeObject(rawData[pktOffset + 13]);
						break;
				}
			}
			return result;
		}

		/// <summary>
		/// Maps the link function code with one table for PRM 1 and another for PRM 0; codes not in
		/// the table give "-".
		/// </summary>
		private String DNP3DecodeFunctionCode(Int32 ctrlPRM, Int32 ctrlFC)
		{
			// Decode the function code based on the PRM type
			// If PRM = 1 (Client to Server)
			if (ctrlPRM == 1)
			{
				switch (ctrlFC)
				{
					case 0x00:
						return ("Reset Link States");
					case 0x02:
						return ("Test Link States");
					case 0x03:
						return ("Confirmed User Data");
					case 0x04:
						return ("Unconfirmed User Data");
					case 0x09:
						return ("Request Link Status");
					default:
						return ("-");
				}
			}
			//ElseIf FC = 0 (Server and others)
			switch (ctrlFC)
			{
				case 0x00:
					return ("ACK");
				case 0x01:
					return ("NACK");
				case 0x0b:
					return ("Link Status");
				case 0x0f:
					return ("Not Supported");
				default:
					return ("-");
			}
		}

		/// <summary>
		/// Maps application function codes, including the 0x81 and 0x82 response codes; any other
		/// code gives "-".
		/// </summary>
		private String DNP3DecodeAppFunctionCode(Int32 appFC)
		{
			switch (appFC)
			{
				case 0x00:
					return ("Confirm");
				case 0x01:
					return ("Read");
				case 0x02:
					return ("Write");
				case 0x03:
					return ("Select");
				case 0x04:
					return ("Operate");
				case 0x05:
					return ("Direct Operate");
				case 0x06:
					return ("Direct Operator-NR");
				case 0x07:
					return ("Freeze");
				case 0x08:
					return ("Freeze-NR");
				case 0x09:
					return ("Freeze Clear");
				case 0x0a:
					return ("Freeze Clear-NR");
				case 0x0b:
					return ("Freeze At Time");
				case 0x0c:
					return ("Freeze At Time-NR");
				case 0x0d:
					return ("Cold Restart");
				case 0x0e:
					return ("Warm Restart");
				case 0x0f:
					return ("Initialise Data");
				case 0x10:
					return ("Initialise App");
				case 0x11:
					return ("Star tApp");
				case 0x12:
					return ("Stop App");
				case 0x13:
					return ("Save Config");
				case 0x14:
					return ("Enable Unsolicited");
				case 0x15:
					return ("Disable Unsolicited");
				case 0x16:
					return ("Assign Class");
				case 0x17:
					return ("Delay Measurement");
				case 0x18:
					return ("Record Current Time");
				case 0x19:
					return ("Open File");
				case 0x1a:
					return ("Close File");
				case 0x1b:
					return ("Delete File");
				case 0x1c:
					return ("Get File Info");
				case 0x1d:
					return ("Auth File");
				case 0x1e:
					return ("Abort File");
				case 0x81:
					return ("Response");
				case 0x82:
					return ("Unsolicited Response");
				default:
					return ("-");
			}
		}

		/// <summary>
		/// Lists the names of the set bits, low byte first and bit 0 first. For example, a low byte
		/// of 0x12 with a high byte of 0 gives "Class 1 Events,Need Time".
		/// </summary>
		private String DNP3DecodeIIN(Int32 IINLSB, Int32 IINMSB)
		{
			// Decode IIN content above
			String result = String.Empty;
			if ((IINLSB & 0x01) != 0)
				result = DNP3IINAdd(result, "All Stations");
			if ((IINLSB & 0x02) != 0)
				result = DNP3IINAdd(result, "Class 1 Events");
			if ((IINLSB & 0x04) != 0)
				result = DNP3IINAdd(result, "Class 2 Events");
			if ((IINLSB & 0x08) != 0)
				result = DNP3IINAdd(result, "Class 3 Events");
			if ((IINLSB & 0x10) != 0)
				result = DNP3IINAdd(result, "Need Time");
			if ((IINLSB & 0x20) != 0)
				result = DNP3IINAdd(result, "Local Control");
			if ((IINLSB & 0x40) != 0)
				result = DNP3IINAdd(result, "Device Trouble");
			if ((IINLSB & 0x80) != 0)
				result = DNP3IINAdd(result, "Device Restart");
			if ((IINMSB & 0x01) != 0)
				result = DNP3IINAdd(result, "Function Code Not Supported");
			if ((IINMSB & 0x02) != 0)
				result = DNP3IINAdd(result, "Object Unknown");
			if ((IINMSB & 0x04) != 0)
				result = DNP3IINAdd(result, "Parameter Error");
			if ((IINMSB & 0x08) != 0)
				result = DNP3IINAdd(result, "Event Buffer Overflow");
			if ((IINMSB & 0x10) != 0)
				result = DNP3IINAdd(result, "Already Executing");
			if ((IINMSB & 0x20) != 0)
				result = DNP3IINAdd(result, "Configuration Corrupt");
			if ((IINMSB & 0x40) != 0)
				result = DNP3IINAdd(result, "Reserved 1");
			if ((IINMSB & 0x80) != 0)
				result = DNP3IINAdd(result, "Reserved 2");
			return result;
		}

		/// <summary>
		/// Joins with a comma and no space; the first name is returned on its own, so the list
		/// never starts with a comma.
		/// </summary>
		private String DNP3IINAdd(String result, String value)
		{
			if (String.IsNullOrEmpty(result))
				return value;
			return result + "," + value;
		}

		/// <summary>
		/// Maps an object group number to a name; unlisted groups show the number, for example
		/// "Unknown 99".
		/// </summary>
		private String DNP3DecodeObject(Int32 ObjectCode)
		{
			// Decode the object code to grouping
			switch (ObjectCode)
			{
				// Static (Steady-State) Object Groups
				case 1:
					return ("Binary Inputs");
				case 2:
					return ("Binary Inputs with Status");
				case 10:
					return ("Binary Outputs");
				case 12:
					return ("Control Relay Block");
				case 20:
					return ("Counters");
				case 21:
					return ("Frozen Counters");
				case 22:
					return ("Counter Event");
				case 23:
					return ("Frozen Counter Event");
				case 30:
					return ("Analog Inputs");
				case 32:
					return ("Analog Inputs Change Events");
				case 33:
					return ("Frozen Analog Event");
				case 40:
					return ("Analog Outputs");
				case 41:
					return ("Analog Output Block");
				case 50:
					return ("Time and Date");
				case 51:
					return ("Time and Date CTO");
				case 52:
					return ("Time Delay Coarse");
				case 60:
					return ("Class Data");
				case 70:
					return ("File Identifier");
				case 80:
					return ("Internal Indications");
				case 81:
					return ("Storage Object");
				case 82:
					return ("Device Profile");
				default:
					return (String.Format("Unknown {0}", ObjectCode));
			}
		}
	}
}
