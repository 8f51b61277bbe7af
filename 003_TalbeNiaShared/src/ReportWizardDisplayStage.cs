/*
 * Three report wizard stages: installation, device, auto-check result.
 */
namespace TalbeNia.Shared
{
    public enum ReportWizardDisplayStage
    {
        InstallationDisplay,
        DeviceDisplay,
        AutoCheckResult
    }
}
