/*
 * Enumerates three progress states: not completed, receiving and completed.
 */
namespace TalbeNia.Shared
{
    public enum AutoCheckModeState
    {
        NotCompleted,
        Receiving,
        Completed
    }
}
