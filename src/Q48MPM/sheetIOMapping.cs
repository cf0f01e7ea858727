/*
 * Shows the controller's I/O links as a square grid. Columns are sources: the controller's eight
 * inputs, then three per slave. Rows are destinations laid out the same way, and an "X" in a cell
 * is one link. The grid is the only store of links: GetLinks reads it out as four parallel byte
 * arrays, and AddLink writes a link back through AddressToIndex. LoadRTUData and SaveRTUData send
 * requests through the packet handler and return how many replies to expect, while the reply
 * handlers fill the grid and tell the parent each reply arrived.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;
using Comms.Q48MPM;
using VellaZa.Controls;
using SourceGrid;
using SourceGrid.Cells.Views;
using SourceGrid.Cells.Controllers;
using DevAge.Drawing;

namespace Workbench.Q48MPM
{
	public partial class sheetIOMapping : HandlerBase.CustomSheetBase
	{
		/// <summary>
		/// Width of each header and link column and height of each link row, in pixels, so link
		/// cells are square.
		/// </summary>
		const Int32 CELL_SIZE = 24;
		/// <summary>
		/// Most links GetLinks returns, so also the most that SaveRTUData and SaveToDisk write;
		/// marked cells past this count in row-major order are left out.
		/// </summary>
		const Int32 MAX_LINKS = 250;
		/// <summary>
		/// Count of header rows at the top and header columns at the left; also the offset
		/// AddressToIndex adds and the start of every link-cell loop.
		/// </summary>
		const Int32 FIXED_HDRS = 2;
		/// <summary>
		/// INI section used by SaveToDisk and LoadFromDisk.
		/// </summary>
		const string Category = "IOMapping";

		/// <summary>
		/// Supplies the slave count and comms-fail output, and counts outstanding replies during
		/// RTU reads and writes.
		/// </summary>
		guiQ48MPM _parent;
		Q48MPMPacketHandler _packetHandler;
		/// <summary>
		/// Slave count and comms-fail output the grid was last built for. The slave count starts at
		/// 3, the count the constructor's first build lays out.
		/// </summary>
		Int32 _curSlaveCount = 3;
		Int32 _curCFOutput;

		/// <summary>
		/// One controller shared by every link cell; its cell-selected event refreshes the summary.
		/// </summary>
		ClickController _clickController = new ClickController();

		public sheetIOMapping(guiQ48MPM Parent, Q48MPMPacketHandler pktHandler)
		{
			//
			// This call is required by the Windows Form Designer.
			//
			InitializeComponent();

			_parent = Parent;
			_packetHandler = pktHandler;
			InitialisePacketHandlers();

			this.ConfigureIOMapping();

		} // constructor

		public override void SheetSelected()
		{
			int curSlaveCount = _parent.GetSlaveCount();
			Int32 curCFOutput = _parent.GetCommsFailOutput();
			Byte[] srcAddr, inputNum, destAddr, outputNum;

			// The grid is rebuilt only when the slave count or comms-fail output differs from the
			// layout in use; otherwise the grid and its links are left as they are.
			if (curSlaveCount != _curSlaveCount || curCFOutput != _curCFOutput)
			{
				// Links are read out before the rebuild because ConfigureIOMapping puts a new
				// empty cell in every link position.
				Int32 numlinks = this.GetLinks(out srcAddr,
											   out inputNum,
											   out destAddr,
											   out outputNum);
				_curSlaveCount = curSlaveCount;
				_curCFOutput = curCFOutput;

				// redraw grid
				this.ConfigureIOMapping();

				// update links
				for (Int32 i = 0; i < numlinks; i++)
				{
					// AddLink drops links whose row or column no longer exists. For example, going
					// from 3 slaves to 1 leaves a grid 13 wide, so links on slave 2 or 3 (index 13
					// and up) are lost.
					this.AddLink(srcAddr[i],
								 inputNum[i],
								 destAddr[i],
								 outputNum[i]);
				}
				this.UpdateSummary();
			}
		}

		void InitialisePacketHandlers()
		{
			// The clear, add and save replies share one handler, since each only needs to be
			// counted as received.
			_packetHandler.PacketReadLinkCountReply += new PacketReadLinkCountReplyDelegate(
				_packetHandler_PacketReadLinkCountReply);
			_packetHandler.PacketReadLinkReply += new PacketReadLinkReplyDelegate(
				_packetHandler_PacketReadLinkReply);
			_packetHandler.PacketClearLinksReply += new PacketClearLinksReplyDelegate(
				_packetHandler_PacketWriteLinksReply);
			_packetHandler.PacketAddLinkReply += new PacketAddLinkReplyDelegate(
				_packetHandler_PacketWriteLinksReply);
			_packetHandler.PacketSaveLinksReply += new PacketSaveLinksReplyDelegate(
				_packetHandler_PacketWriteLinksReply);
		}
		/// <summary>
		/// Starts a read from the RTU: it clears the grid, asks for the link count and returns 1,
		/// the replies expected so far. The count reply adds the rest.
		/// </summary>
		public Int32 LoadRTUData()
		{
			this.ClearSettings();

			_packetHandler.SendReadLinksCountPacket();

			// one packet to read link count
			return 1;
		}
		/// <summary>
		/// The count is added to the parent's outstanding replies before this reply is marked
		/// received, so the total already covers the link replies. For example, a count of 4 adds
		/// 4, sends requests for indexes 0 to 3, then counts this reply.
		/// </summary>
		private void _packetHandler_PacketReadLinkCountReply(Byte linkCount)
		{
			// The link replies are counted with the load that asked for the count.
			_parent.AddOutstandingReplies(linkCount);

			// send request for link x where x = 0..linkcount
			for (Byte i = 0; i < linkCount; i++)
			{
				_packetHandler.SendReadLinksPacket(i);
			}

			_parent.PacketReceived();
		}

		private void _packetHandler_PacketReadLinkReply(Boolean validIndex,
													Byte srcAddr,
													Byte inputNum,
													Byte destAddr,
													Byte outputNum)
		{
			// Replies for an invalid index, and links outside the current grid, still count as
			// received but change nothing.
			if (validIndex)
			{
				if (AddLink(srcAddr, inputNum, destAddr, outputNum))
				{
					this.UpdateSummary();
				}
			}

			_parent.PacketReceived();
		}

		/// <summary>
		/// Writes the grid to the RTU as a clear, then one add per link, then a save. It returns
		/// one expected reply per packet; for example, 3 links give 5.
		/// </summary>
		public Int32 SaveRTUData()
		{
			_packetHandler.SendClearLinksPacket();
			Byte[] srcAddr, inputNum, destAddr, outputNum;
			Int32 numlinks = this.GetLinks(out srcAddr,
											out inputNum,
											out destAddr,
											out outputNum);
			for (Int32 i = 0; i < numlinks; i++)
			{
				_packetHandler.SendAddLinkPacket(srcAddr[i],
												inputNum[i],
												destAddr[i],
												outputNum[i]);
			}
			_packetHandler.SendSaveLinksPacket();

			return numlinks + 2;
		}

		private void _packetHandler_PacketWriteLinksReply()
		{
			_parent.PacketReceived();
		}

		/// <summary>
		/// Writes NumLinks, then keys Link1 to LinkN, each "src,input,dest,output". For example, a
		/// link from slave 2 point 1 to controller point 3 is written as "2,1,0,3".
		/// </summary>
		public void SaveToDisk(IniFile saveFile)
		{
			Byte[] srcAddr, inputNum, destAddr, outputNum;
			Int32 numlinks = GetLinks(out srcAddr,
									  out inputNum,
									  out destAddr,
									  out outputNum);
			saveFile.IniWriteValue(Category, "NumLinks", numlinks.ToString());
			for (Int32 i = 0; i < numlinks; i++)
			{
				saveFile.IniWriteValue(Category, 
					"Link" + (i + 1).ToString(), 
					String.Format("{0},{1},{2},{3}",
						srcAddr[i], inputNum[i], destAddr[i], outputNum[i]));
			}
		}

		public void LoadFromDisk(IniFile loadFile)
		{
			// A changed slave count calls SheetSelected, which rebuilds the grid and refills it
			// with the current links. Those links are then cleared before the file's links are
			// added.
			if (_parent.GetSlaveCount() != _curSlaveCount)
			{
				SheetSelected();
				this.ClearSettings();
			}
			else
			{
				this.ClearSettings();
			}

			// A missing NumLinks reads as 0, so no links are added.
			Int32 numlinks = loadFile.IniReadInt(Category, "NumLinks", 0);

			for (Int32 i = 0; i < numlinks; i++)
			{
				String value = loadFile.IniReadValue(Category, "Link" + (i + 1).ToString(), "");

				// Entries that are empty, or that do not split into exactly four fields, are
				// skipped.
				if(value.Length > 0)
				{
					String[] words = value.Split(new char[] {','});
					if(words.GetLength(0) == 4) // 4 entries
					{
						Byte src = 255, input = 255, dest = 255, output = 255;
						Byte.TryParse(words[0], out src);
						// Each field is range-checked before the next one is parsed, and entries
						// out of range are skipped. AddLink still rejects positions past the
						// current grid.
						if(src <= 15)
						{
							Byte.TryParse(words[1], out input);
							if(input <= 8)
							{
								Byte.TryParse(words[2], out dest);
								if(dest <= 15)
								{
									Byte.TryParse(words[3], out output);
									if(output <= 8)
									{
										this.AddLink(src, input, dest, output);
									}
								}
							}
						}
					}
				}
			}

			this.UpdateSummary();
		}

		/// <summary>
		/// Builds the grid from scratch for _curSlaveCount: 10 rows and columns plus 3 per slave (3
		/// slaves give 19), then the headers, shaded slave blocks and empty link cells.
		/// </summary>
		void ConfigureIOMapping()
		{
			grdLinks.BorderStyle = BorderStyle.FixedSingle;

			grdLinks.ColumnsCount = 10 + _curSlaveCount * 3;
			grdLinks.RowsCount = 10 + _curSlaveCount * 3;
			grdLinks.FixedColumns = FIXED_HDRS;
			grdLinks.FixedRows = FIXED_HDRS;
			grdLinks.EnableSort = false;
			grdLinks.BorderStyle = BorderStyle.None;
			grdLinks.Selection.EnableMultiSelection = false;

			_clickController.CellSelected += new ClickController.CellSelectedDelegate(ClickController_CellSelected);

			//Creates a cell visual model
			DevAge.Drawing.ContentAlignment hdrModes = DevAge.Drawing.ContentAlignment.MiddleCenter;
			Cell hVisualModelOdd = new Cell();
			hVisualModelOdd.BackColor = SystemColors.Control;
			hVisualModelOdd.TextAlignment = hdrModes;

			Cell vVisualModelOdd = new Cell();
			vVisualModelOdd.BackColor = SystemColors.Control;
			// Rotated 270 degrees so the row headings read from bottom to top.
			vVisualModelOdd.ElementText = new RotatedText(270);
			vVisualModelOdd.TextAlignment = hdrModes;

			Cell connectionCell = new Cell();
			connectionCell.BackColor = Color.White;
			connectionCell.TextAlignment = hdrModes;
			connectionCell.Font = new Font(grdLinks.Font, FontStyle.Bold);

			Cell connectionCellLowLight = new Cell();
			connectionCellLowLight.BackColor = Color.FromArgb(0xFF, 0xFF, 0xC0);
			connectionCellLowLight.TextAlignment = hdrModes;
			connectionCellLowLight.Font = new Font(grdLinks.Font, FontStyle.Bold);

			Cell connectionCellBad = new Cell();
			connectionCellBad.BackColor = Color.FromArgb(0xff, 0xC0, 0xC0);
			connectionCellBad.TextAlignment = hdrModes;
			connectionCellBad.Font = new Font(grdLinks.Font, FontStyle.Bold);

			// set up titles
			// top
			grdLinks[0, 2] = new SourceGrid.Cells.Cell("MPC INPUTS");
			grdLinks[0, 2].View = hVisualModelOdd;
			grdLinks[0, 2].ColumnSpan = 8;
			// Slave a's heading sits at 7 + 3a, the first of its three columns (slave 1 at 10,
			// slave 2 at 13), matching AddressToIndex.
			for (Int32 addr = 1; addr <= _curSlaveCount; addr++)
			{
				// slaves
				grdLinks[0, 7 + addr * 3] = new SourceGrid.Cells.Cell("WP2P-" + addr.ToString());
				grdLinks[0, 7 + addr * 3].View = hVisualModelOdd;
				grdLinks[0, 7 + addr * 3].ColumnSpan = 3;
			}
			// bottom headings
			for (Int32 i = 2; i < grdLinks.ColumnsCount; i++)
			{
				string itemNo;
				// Indices 2 to 9 are the controller's points, labelled i1 to i8. From index 10 on,
				// the labels repeat i1 to i3 for each slave; for example, index 14 gives i2.
				if (i < 10)
				{
					itemNo = "i" + (i - 1).ToString();
				}
				else
				{
					itemNo = "i" + (((i - 10) % 3) + 1).ToString();
				}
				grdLinks[1, i] = new SourceGrid.Cells.Cell(itemNo);
				grdLinks[1, i].View = hVisualModelOdd;
				grdLinks[1, i].Column.Width = CELL_SIZE;
			}
			// left hand titles
			grdLinks[2, 0] = new SourceGrid.Cells.Cell("MPC OUTPUTS");
			grdLinks[2, 0].View = vVisualModelOdd;
			grdLinks[2, 0].RowSpan = 8;
			grdLinks[2, 0].Column.Width = CELL_SIZE;
			for (Int32 addr = 1; addr <= _curSlaveCount; addr++)
			{
				// slaves
				grdLinks[7 + addr * 3, 0] = new SourceGrid.Cells.Cell("WP2P-" + addr.ToString());
				grdLinks[7 + addr * 3, 0].View = vVisualModelOdd;
				grdLinks[7 + addr * 3, 0].RowSpan = 3;
			}

			// Same numbering as the column labels but with o; this loop also sets each row's
			// height and column 1's width.
			for (Int32 i = 2; i < grdLinks.RowsCount; i++)
			{
				string itemNo;
				if (i < 10)
				{
					itemNo = "o" + (i - 1).ToString();
				}
				else
				{
					itemNo = "o" + (((i - 10) % 3) + 1).ToString();
				}
				grdLinks[i, 1] = new SourceGrid.Cells.Cell(itemNo);
				grdLinks[i, 1].View = hVisualModelOdd;
				grdLinks[i, 1].Row.Height = CELL_SIZE;
				grdLinks[i, 1].Column.Width = CELL_SIZE;
			}

			for (Int32 row = 2; row < grdLinks.RowsCount; row++)
			{
				for (Int32 col = 2; col < grdLinks.ColumnsCount; col++)
				{
					grdLinks[row, col] = new SourceGrid.Cells.Cell();
					// Cells in an odd-numbered slave's rows or columns get the pale yellow view,
					// so neighbouring slave blocks can be told apart.
					if (IsCellLowLight(row, col))
					{
						grdLinks[row, col].View = connectionCellLowLight;
					}
					else
					{
						grdLinks[row, col].View = connectionCell;
					}
					grdLinks[row, col].AddController(_clickController);
				}
			}

			Int32 curCFOutput = _parent.GetCommsFailOutput();
			// A non-zero comms-fail output n colours row n + 1 pale red across every link column,
			// replacing the low-light view there.
			if (curCFOutput != 0)
			{
				// highlight CommunicationsFailOutput
				for (Int32 j = 2; j < grdLinks.ColumnsCount; j++)
				{
					grdLinks[curCFOutput + 1, j].View = connectionCellBad;
				}
			}
		}

		/// <summary>
		/// True when the row or column lies in slave block 0, 2, 4 and so on (slaves 1, 3, 5). For
		/// example, columns 10 to 12 are low-lit, while 13 to 15 are low-lit only where the row is.
		/// </summary>
		private Boolean IsCellLowLight(Int32 row, Int32 col)
		{
			return (col >= 10 && (((col - 10) / 3) % 2 == 0))
				|| (row >= 10 && (((row - 10) / 3) % 2 == 0));
		}

		void ClickController_CellSelected(int row, int col)
		{
			this.UpdateSummary();
		}

		/// <summary>
		/// Rebuilds the summary from the grid: an optional comms-fail line, then one line per
		/// marked cell in row-major order. Each line is built from the header texts, with " INPUTS"
		/// and " OUTPUTS" removed and i or o expanded, so "i2" becomes "Input 2".
		/// </summary>
		private void UpdateSummary()
		{
			lblSummary.Text = "";
			Int32 curCFOutput = _parent.GetCommsFailOutput();
			if (curCFOutput != 0)
			{
				lblSummary.Text = String.Format("Output {0} used for Comms Fail\n", curCFOutput);
			}
			
			for(Int32 row = 2; row < grdLinks.RowsCount; row++)
			{
				for(Int32 col = 2; col < grdLinks.ColumnsCount; col++)
				{
					if (grdLinks[row, col].DisplayText.Length > 0)
					{
						lblSummary.Text += String.Format
							("{0}:{1} -> {2}:{3}\n",
							grdLinks[0, col].DisplayText.Replace(" INPUTS",""), 
							grdLinks[1, col].DisplayText.Replace("i", "Input "), 
							grdLinks[row, 0].DisplayText.Replace(" OUTPUTS",""), 
							grdLinks[row, 1].DisplayText.Replace("o", "Output "));
					}
				}
			}
		}
		
		/// <summary>
		/// Marks one link, taking the row from the destination and the column from the source. Only
		/// positions past the grid's end are rejected (returning false); the caller refreshes the
		/// summary.
		/// </summary>
		private Boolean AddLink(Byte srcAddr,
								Byte inputNum,
								Byte destAddr,
								Byte outputNum)
		{
			Int32 rowIndex = this.AddressToIndex(destAddr, outputNum);
			Int32 colIndex = this.AddressToIndex(srcAddr, inputNum);

			if (rowIndex >= grdLinks.RowsCount || colIndex >= grdLinks.ColumnsCount)
			{
				return false;
			}

			grdLinks[rowIndex, colIndex].Value = "X";

			return true;
		}

		/// <summary>
		/// Maps an address and zero-based point to a grid index. The controller (address 0) uses
		/// indexes 2 to 9 for points 0 to 7, and slave a uses 3a + point + 7; for example, address
		/// 2 point 1 gives 6 + 1 + 5 + 2 = 14.
		/// </summary>
		private Int32 AddressToIndex(Int32 moduleAddr, Int32 modulePoint)
		{
			Int32 index = moduleAddr * 3 + modulePoint;
			if (moduleAddr > 0)
			{
				index += 5;
			}
			// add on fixed hdrs
			index = index + FIXED_HDRS;

			return index;
		}

		// return total number of links found
		private Int32 GetLinks(out Byte[] srcAddr,
							   out Byte[] inputNum,
							   out Byte[] destAddr,
							   out Byte[] outputNum)
		{
			// The first pass counts marked cells so the arrays can be sized, with the size capped
			// at MAX_LINKS.
			Int32 numLinks = 0;
			for (Int32 row = FIXED_HDRS; row < grdLinks.RowsCount; row++)
			{
				for (Int32 col = FIXED_HDRS; col < grdLinks.ColumnsCount; col++)
				{
					if (grdLinks[row, col].DisplayText.Length > 0)
					{
						numLinks++;
					}
				}
			}
			if (numLinks > MAX_LINKS)
			{
				numLinks = MAX_LINKS;
			}

			srcAddr = new Byte[numLinks];
			inputNum = new Byte[numLinks];
			destAddr = new Byte[numLinks];
			outputNum = new Byte[numLinks];

			numLinks = 0;
			// The second pass fills the arrays in row-major order, so destination order decides
			// which links fall within the cap.
			for (Int32 row = FIXED_HDRS; row < grdLinks.RowsCount; row++)
			{
				for (Int32 col = FIXED_HDRS; col < grdLinks.ColumnsCount; col++)
				{
					if (grdLinks[row, col].DisplayText.Length > 0)
					{
						srcAddr[numLinks] = (Byte)IndexToAddress(col);
						inputNum[numLinks] = (Byte)IndexToPoint(col);
						destAddr[numLinks] = (Byte)IndexToAddress(row);
						outputNum[numLinks] = (Byte)IndexToPoint(row);
						numLinks++;
						if (numLinks >= MAX_LINKS)
						{
							return numLinks;
						}
					}
				}
			}
			return numLinks;
		}

		/// <summary>
		/// Inverse of AddressToIndex for the address: indexes below 10 are the controller (0),
		/// otherwise slave (index - 10) / 3 + 1; for example, 14 gives 2.
		/// </summary>
		private Int32 IndexToAddress(Int32 Index)
		{
			return Index < 10 ? 0 : ((Index - 10) / 3 + 1);
		}

		/// <summary>
		/// Zero-based point: index - 2 for the controller, (index - 10) % 3 for a slave; for
		/// example, 14 gives 1 and 5 gives 3.
		/// </summary>
		private Int32 IndexToPoint(Int32 Index)
		{
			return Index < 10 ? (Index - FIXED_HDRS) : ((Index - 10) % 3);
		}

		private void btnClear_Click(object sender, System.EventArgs e)
		{
			ClearSettings();
		}

		/// <summary>
		/// Blanks every link cell, leaving headers and layout as they are, then refreshes the
		/// summary.
		/// </summary>
		private void ClearSettings()
		{
			for (Int32 row = FIXED_HDRS; row < grdLinks.RowsCount; row++)
			{
				for (Int32 col = FIXED_HDRS; col < grdLinks.ColumnsCount; col++)
				{
					grdLinks[row, col].Value = "";
				}
			}
			this.UpdateSummary();
		}

		/// <summary>
		/// Previews the whole grid, headers included, with the current summary text as the page
		/// title.
		/// </summary>
		private void btnPrint_Click(object sender, System.EventArgs e)
		{
			// 1. Create the print preview dialog.
			PrintPreviewDialog wndDialogPreview = new PrintPreviewDialog();

			// 2. Create the GridPrintDocument (is a .NET PrintDocument to print a SourceGrid.Grid object).
			SourceGrid.Exporter.GridPrintDocument doc_print = new SourceGrid.Exporter.GridPrintDocument(grdLinks);

			// 3. Set the range to print and the page texts
			doc_print.RangeToPrint = new SourceGrid.Range(0, 0, grdLinks.Rows.Count - 1, grdLinks.Columns.Count - 1);
			doc_print.PageHeaderText = "\tMulti Point Controller - I/O Link Configuration";
			doc_print.PageTitleText = lblSummary.Text;
			doc_print.PageFooterText = "\tPage [PageNo] from [PageCount]";
			doc_print.PageHeaderFont = new Font(base.Font.FontFamily, 12, FontStyle.Bold);

			// 4. Set the print document for the PreviewControl
			wndDialogPreview.Document = doc_print;

			// 5. Show the preview
			wndDialogPreview.ShowDialog(this);

		}
	}
}
