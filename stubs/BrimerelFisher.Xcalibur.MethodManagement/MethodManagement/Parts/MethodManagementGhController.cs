// Stand-in for the Gateshead controller of the method management (not available here); see
// README.md. Plain stand-in: it holds the menus and toolbar buttons it is given, none at the start.
using System.Collections.Generic;
using System.ComponentModel.Composition;
using BrimerelFisher.Xcalibur.Framework.UI.Menu;
using BrimerelFisher.Xcalibur.Framework.UI.ToolBar;
using BrimerelFisher.Xcalibur.MethodManagement.Contracts.Controllers;

namespace BrimerelFisher.Xcalibur.MethodManagement.Parts
{
    /// <summary>
    /// The Gateshead menus and toolbar buttons of the method management.
    /// </summary>
    [Export(typeof(IMethodManagementGhController))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class MethodManagementGhController : IMethodManagementGhController
    {
        /// <inheritdoc />
        public IList<MenuGroupItem> MenuItems { get; } = new List<MenuGroupItem>();

        /// <inheritdoc />
        public IList<ToolBarCommandItem> ToolBarItems { get; } = new List<ToolBarCommandItem>();
    }
}
