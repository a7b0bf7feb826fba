// Stand-in for the error holder of the acquisition service contracts (not available here); see
// README.md.
namespace BrimerelFisher.Xcalibur.Service.Contract
{
    /// <summary>
    /// Keeps the last error message of an object; an empty message means no error.
    /// </summary>
    public class Errors : IErrors
    {
        /// <inheritdoc />
        public bool HasError => !string.IsNullOrEmpty(ErrorMessage);

        /// <inheritdoc />
        public string ErrorMessage { get; set; } = string.Empty;

        /// <summary>
        /// Forgets the last error.
        /// </summary>
        public void ClearErrorMessage()
        {
            ErrorMessage = string.Empty;
        }
    }
}
