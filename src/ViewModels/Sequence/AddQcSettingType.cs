/*
 * Two choices for adding QC: after the first calibration only, or after every calibration.
 */
namespace BrimerelFisher.Xcalibur.HomePage.ViewModels.Sequence
{
    enum AddQcSettingType
    {
        AfterFirstCalibrationOnly,
        AfterEveryCalibration
    }
}
