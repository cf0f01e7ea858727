/*
 * Sub-command ids for Identify; only None, with value 0, exists.
 */
namespace Workbench.Q04plus.Comms.Commands.Identify
{
    enum SubCommand {
        None = 0,
    };
}
