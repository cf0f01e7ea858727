/*
 * Extends Operation with a SaveFileAs string and a Retries count.
 */
using Workbench.Q04plus.Comms.Commands.BulkTransfers;

namespace Workbench.Q04plus
{
	public class BTReadOperation : Operation
	{
		public string SaveFileAs;

		public int Retries;
	}
}
