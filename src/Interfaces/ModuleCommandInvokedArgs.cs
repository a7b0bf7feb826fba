/*
 * Event arguments naming a module and one of its commands, plus a parameter object; all three
 * values are fixed at construction.
 */
using System;

namespace BrimerelFisher.Xcalibur.HomePage.Interfaces {
    class ModuleCommandInvokedArgs : EventArgs {
        public string ModuleName { get; }
        public string CommandName { get; }
        /// <summary>
        /// Untyped, so receivers must cast it.
        /// </summary>
        public object CommandParameters { get; }

        public ModuleCommandInvokedArgs( string moduleName, string commandName, object commandParameters ) {
            ModuleName = moduleName;
            CommandName = commandName;
            CommandParameters = commandParameters;
        }
    }
}
