namespace BrimerelFisher.Xcalibur.HomePage.Interfaces.Almanac
{
    /// <summary>
    /// Starts the agent service.
    /// </summary>
    internal interface IStartAgentService
    {
        /// <summary>
        /// Start launches the agent service; RestartAgentService restarts one that is already
        /// running.
        /// </summary>
        void Start();

        void RestartAgentService();
    }
}
