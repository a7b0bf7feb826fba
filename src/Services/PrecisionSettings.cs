/*
 * Maps a mass analyzer type to default mass precision and mass tolerance settings.
 */
using BrimerelFisher.CommonCore.Data;
using BrimerelFisher.CommonCore.Data.FilterEnums;

namespace BrimerelFisher.Xcalibur.HomePage.Services
{
    public class PrecisionSettings
    {
        /// <summary>
        /// Returns a new object on each call. ITMS and TQMS get precision 2 with 0.5 amu, SQMS gets
        /// 1 with 1.0 amu, FTMS and Sector get 4 with 5.0 ppm, and Any or any other value falls
        /// back to 2 with 0.5 amu.
        /// </summary>
        public static PrecisionSettings FromAnalyzer(MassAnalyzerType analyzer)
        {
            switch (analyzer)
            {
                case MassAnalyzerType.MassAnalyzerITMS:
                    return new PrecisionSettings
                    {
                        MassPrecision = 2,
                        MassTolerance = 0.5,
                        MassToleranceUnit = ToleranceUnits.amu
                    };
                case MassAnalyzerType.MassAnalyzerTQMS:
                    return new PrecisionSettings
                    {
                        MassPrecision = 2,
                        MassTolerance = 0.5,
                        MassToleranceUnit = ToleranceUnits.amu
                    };
                case MassAnalyzerType.MassAnalyzerSQMS:
                    return new PrecisionSettings
                    {
                        MassPrecision = 1,
                        MassTolerance = 1.0,
                        MassToleranceUnit = ToleranceUnits.amu
                    };
                case MassAnalyzerType.MassAnalyzerFTMS:
                    return new PrecisionSettings
                    {
                        MassPrecision = 4,
                        MassTolerance = 5.0,
                        MassToleranceUnit = ToleranceUnits.ppm
                    };
                case MassAnalyzerType.MassAnalyzerSector:
                    return new PrecisionSettings
                    {
                        MassPrecision = 4,
                        MassTolerance = 5.0,
                        MassToleranceUnit = ToleranceUnits.ppm
                    };
                case MassAnalyzerType.Any:
                default:
                    return new PrecisionSettings
                    {
                        MassPrecision = 2,
                        MassTolerance = 0.5,
                        MassToleranceUnit = ToleranceUnits.amu
                    };
            }
        }

        public int MassPrecision { get; set; }

        public double MassTolerance { get; set; }

        /// <summary>
        /// Sets how MassTolerance is read: amu for ITMS, TQMS, SQMS and the fallback, ppm for FTMS
        /// and Sector, so their 5.0 means parts per million, not mass units.
        /// </summary>
        public ToleranceUnits MassToleranceUnit { get; set; }
    }
}
