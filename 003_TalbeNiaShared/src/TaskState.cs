namespace TalbeNia.Shared
{
    /// <summary>
    /// Per-unit progress through reading and writing option codes.
    /// </summary>
    public enum TaskState
    {
        Initial,
        OnReading,
        OnWriting,
        FailRetrying,
        WritingFinished,
        WritingFailed,
        DisplayOptionCode
    }
}
