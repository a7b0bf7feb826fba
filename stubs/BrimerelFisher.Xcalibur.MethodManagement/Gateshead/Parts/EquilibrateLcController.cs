// Stand-in for the LC equilibration controller of Gateshead (not available here); see README.md.
// Plain stand-in: it holds the menus and toolbar buttons it is given, none at the start.
using System.Collections.Generic;
using System.ComponentModel.Composition;
using BrimerelFisher.Xcalibur.Framework.UI.Menu;
using BrimerelFisher.Xcalibur.Framework.UI.ToolBar;
using BrimerelFisher.Xcalibur.Gateshead.Contracts;

namespace BrimerelFisher.Xcalibur.Gateshead.Parts
{
    /// <summary>
    /// The menus and toolbar buttons of the LC equilibration.
    /// </summary>
    [Export(typeof(IEquilibrateLcController))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class EquilibrateLcController : IEquilibrateLcController
    {
        /// <inheritdoc />
        public IList<MenuGroupItem> MenuItems { get; } = new List<MenuGroupItem>();

        /// <inheritdoc />
        public IList<ToolBarCommandItem> ToolBarItems { get; } = new List<ToolBarCommandItem>();
    }
}
