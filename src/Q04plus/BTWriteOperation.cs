using System;
using System.Linq;

using Workbench.Q04plus.Comms.Commands.BulkTransfers;

namespace Workbench.Q04plus
{
	public class BTWriteOperation : Operation
	{
		/// <summary>
		/// The source file, or a resource provider, for the data written to the unit.
		/// </summary>
		public String ReadFileFrom;	// Read from file and write to target resource, or call resource provider
	}
}
