/*
 * Keeps one shared description of the host process: two settings that only this assembly can set,
 * plus machine and user details read fresh from Environment on every get.
 */
using System;

namespace BrimerelFisher.Xcalibur.HomePage.Services.AlmanacTray
{
    public class HostEnvironmentInfo
    {
        private static HostEnvironmentInfo _instance;
        private static readonly object Padlock = new object();
        private bool _isTrayUi;

        public static HostEnvironmentInfo Instance
        {
            get
            {
                // Taking the lock on every read means two threads can't each build an instance on
                // first use, so a ServiceRootPath set by one caller is seen by all later callers.
                lock (Padlock)
                {
                    if (_instance == null)
                    {
                        _instance = new HostEnvironmentInfo();
                    }

                    return _instance;
                }
            }
        }

        public bool IsTrayUI
        {
            get => _isTrayUi;
            internal set => _isTrayUi = value;
        }

        public string ServiceRootPath { get; internal set; }

        public string MachineName => Environment.MachineName;

        public string OSVersion => Environment.OSVersion.ToString();

        public string UserDomainName => Environment.UserDomainName;

        public string UserName => Environment.UserName;

        private HostEnvironmentInfo()
        {
            _isTrayUi = false;
        }
    }
}
