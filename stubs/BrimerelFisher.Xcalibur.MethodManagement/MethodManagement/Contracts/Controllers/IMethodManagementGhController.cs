// Stand-in for the method management contracts (not available here); see README.md.
using System.Collections.Generic;
using BrimerelFisher.Xcalibur.Framework.UI.Menu;
using BrimerelFisher.Xcalibur.Framework.UI.ToolBar;

namespace BrimerelFisher.Xcalibur.MethodManagement.Contracts.Controllers
{
    /// <summary>
    /// The Gateshead menus and toolbar buttons of the method management that views add to their own.
    /// </summary>
    public interface IMethodManagementGhController
    {
        /// <summary>
        /// Top-level menus; null when the method management is turned off.
        /// </summary>
        IList<MenuGroupItem> MenuItems { get; }

        /// <summary>
        /// Toolbar buttons; null when the method management is turned off.
        /// </summary>
        IList<ToolBarCommandItem> ToolBarItems { get; }
    }
}
