/*
 * Main-view button and menu events, numbered 1 to 7, one per control.
 */
namespace TalbeNia.Shared
{
    public enum MainViewEventType
    {
        StartButtonClick = 1,
        StopButtonClick = 2,
        SetFileMenuClick = 3,
        RawDataViewButtonClick = 4,
        DataBackupButtonClick = 5,
        RemoconButtonClick = 6,
        GraphButtonClick = 7
    }
}
