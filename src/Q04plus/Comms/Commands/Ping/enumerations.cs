/*
 * Result codes and sub-command ids for ping; only sub-command None exists.
 */
namespace Workbench.Q04plus.Comms.Commands.Ping
{
    enum Result
    {
        None,
        Ok,
        ErrorCmdNotSupported = 1,   // OPCMD_NOT_SUPPORTED
    }

    enum SubCommand {
        None = 0,
    }
}
