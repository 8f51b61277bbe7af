namespace TalbeNia.Controller
{
    /// <summary>
    /// Steps of reading or writing one indoor unit's option codes: each request step, then the
    /// step of its reply.
    /// </summary>
    public enum IndoorOptionState
    {
        Initial,
        EntryReceived,
        ReadCycleGeneral,
        ReadCycleExtend,
        ReadProductGeneral,
        ReadProductExtend,
        ReadInstallGeneral,
        ReadInstallExtend,
        ReadCycleGeneralReceived,
        ReadCycleExtendReceived,
        ReadProductGeneralReceived,
        ReadProductExtendReceived,
        ReadInstallGeneralReceived,
        ReadInstallExtendReceived,
        WriteCycleGeneral,
        WriteCycleExtend,
        WriteProductGeneral,
        WriteProductExtend,
        WriteInstallGeneral,
        WriteInstallExtend,
        WriteCycleGeneralReceived,
        WriteCycleExtendReceived,
        WriteProductGeneralReceived,
        WriteProductExtendReceived,
        WriteInstallGeneralReceived,
        WriteInstallExtendReceived,
        WriteComplete
    }
}
