// Stand-in for the Gateshead contracts (not available here); see README.md.
using System.Collections.Generic;
using BrimerelFisher.Xcalibur.Framework.UI.Menu;
using BrimerelFisher.Xcalibur.Framework.UI.ToolBar;

namespace BrimerelFisher.Xcalibur.Gateshead.Contracts
{
    /// <summary>
    /// The menus and toolbar buttons of the LC equilibration that views add to their own.
    /// </summary>
    public interface IEquilibrateLcController
    {
        /// <summary>
        /// Top-level menus; null when there are none.
        /// </summary>
        IList<MenuGroupItem> MenuItems { get; }

        /// <summary>
        /// Toolbar buttons; null when there are none.
        /// </summary>
        IList<ToolBarCommandItem> ToolBarItems { get; }
    }
}
