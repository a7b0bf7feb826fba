/*
 * Wraps one ZoomAction value in a settable property.
 */
using BrimerelFisher.Xcalibur.HomePage.Interfaces.Client;

namespace BrimerelFisher.Xcalibur.HomePage.Interfaces
{
    public class ZoomActionData
    {
        public ZoomAction Action { get; set; }
    }
}
