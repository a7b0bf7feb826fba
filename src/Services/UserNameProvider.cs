/*
 * Returns the name of the account running the process, taken from Environment.UserName.
 */
using System;
using System.ComponentModel.Composition;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;

namespace BrimerelFisher.Xcalibur.HomePage.Services
{
    [Export(typeof(IUserNameProvider))]
    class UserNameProvider : IUserNameProvider
    {
        public string GetUserName()
        {
            return Environment.UserName;
        }
    }
}
