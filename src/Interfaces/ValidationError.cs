/*
 * Fixed validation failure: a message plus a flag for calibration-file errors, which defaults to
 * false.
 */
namespace BrimerelFisher.Xcalibur.HomePage.Interfaces {
    class ValidationError {
        public bool CalibrationFileError { get; }
        public string ErrorMessage { get; }

        public ValidationError(string errorMessage, bool calibrationFileError = false){
            ErrorMessage = errorMessage;
            CalibrationFileError = calibrationFileError;
        }
    }
}
