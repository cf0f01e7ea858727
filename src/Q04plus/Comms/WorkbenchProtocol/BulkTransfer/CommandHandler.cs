namespace Workbench.Q04plus.Comms.WorkbenchProtocol.BulkTransfer
{
    /// <summary>
    /// Entry point for bulk transfers: a read of a named resource goes to the ReadHandler, a write
    /// to the WriteHandler.
    /// </summary>
    public class CommandHandler : WorkbenchProtocol.CommandHandler
    {
        private ReadHandler m_readHandler;
        private WriteHandler m_writeHandler;

        public CommandHandler(Q04PlusPacketHandler protocolStack)
            : base(protocolStack)
        {
            m_readHandler = new ReadHandler(protocolStack);
            m_writeHandler = new WriteHandler(protocolStack);
        }

        public override string GetName()
        {
            return "BulkTransfer.CommandHandler";
        }

        public Result Read(string resourceName, HandleResponseDelegate callback)
        {
            return m_readHandler.Read(resourceName, callback);
        }

        public Result Write(string resourceName, byte[] data, HandleResponseDelegate callback)
        {
            return m_writeHandler.Write(resourceName, data, callback);
        }
    }
}
