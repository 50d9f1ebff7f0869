/*
 * Names four actions a board space can report, with NOTHING as the default value.
 */
namespace AvatarParty.BoardSpace
{
    public enum BoardSpaceAction
    {
        NOTHING,
        DECREMENT,
        STOP,
        SILENT_STOP
    }
}
