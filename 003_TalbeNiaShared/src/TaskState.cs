/*
 * Read and write progress states numbered from zero; the last four names alias earlier members and
 * add no states.
 */
namespace TalbeNia.Shared
{
    public enum TaskState
    {
        Initial,
        OnReading,
        OnWriting,
        FailRetrying,
        WritingFinished,
        WritingFailed,
        DisplayOptionCode,
        Read_Finished,
        Read_Failed,

        Wait_Read = OnReading,
        Wait_Write = OnWriting,
        Write_Finished = WritingFinished,
        Write_Failed = WritingFailed
    }
}
