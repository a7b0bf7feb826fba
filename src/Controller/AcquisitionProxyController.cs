/*
 * Exposes start, stop and toggle-pause commands that route to one of two controllers, plus an
 * action menu that uses them. Each command is a CommandProxy given a function that picks the
 * acquisition controller's command when the current experiment job id is null, empty or
 * whitespace, and the current experiment controller's command otherwise. The menu is a clone of
 * the acquisition controller's menu with its matching items switched to these commands. When the
 * current experiment changes to having no job id, WPF is told on the UI dispatcher to re-query
 * command states.
 */
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using BrimerelFisher.Xcalibur.Framework.UI.Menu;
using BrimerelFisher.Xcalibur.Framework.UI.ViewModel;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;

namespace BrimerelFisher.Xcalibur.HomePage.Controller {
    [Export( typeof( IAcquisitionProxyController ) )]
    class AcquisitionProxyController : IAcquisitionProxyController {
        private readonly IAcquisitionController _acquisitionController;
        private readonly ICurrentExperimentController _currentExperimentController;

        [ImportingConstructor]
        public AcquisitionProxyController( IAcquisitionController acquisitionController,
                                           ICurrentExperimentController currentExperimentController) {
            _acquisitionController = acquisitionController;
            _currentExperimentController = currentExperimentController;
            // Only a change to no job id triggers the re-query; a change to a real job id does
            // not.
            _currentExperimentController.CurrentExperimentChanged += ( s, e ) => {
                if (string.IsNullOrWhiteSpace( _currentExperimentController.CurrentExperimentJobId)) {
                    Application.Current.Dispatcher.Invoke( CommandManager.InvalidateRequerySuggested );
                }
            };
            // Built last because it reads both injected controllers and the three command
            // properties, which need the fields set above.
            ActionMenu = BuildActionMenu();
        }

        /// <summary>
        /// Each read creates a new CommandProxy, so two reads never give the same instance.
        /// </summary>
        public ICommand StartCommand
            => new CommandProxy( () => string.IsNullOrWhiteSpace( _currentExperimentController.CurrentExperimentJobId ) ? _acquisitionController.StartCommand : _currentExperimentController.StartCommand );

        public ICommand StopCommand
            => new CommandProxy( () => string.IsNullOrWhiteSpace( _currentExperimentController.CurrentExperimentJobId ) ? _acquisitionController.StopCommand : _currentExperimentController.StopCommand );

        public ICommand TogglePauseCommand
            => new CommandProxy( () => string.IsNullOrWhiteSpace( _currentExperimentController.CurrentExperimentJobId ) ? _acquisitionController.TogglePauseCommand : _currentExperimentController.TogglePauseCommand );

        public MenuGroupItem ActionMenu {
            get;
        }

        private MenuGroupItem BuildActionMenu() {
            // The clone is edited below, so the acquisition controller's own menu is not changed.
            var menu = (MenuGroupItem)_acquisitionController.ActionMenu.DeepClone();
            // Matching uses reference equality on the command; only the first match is replaced,
            // and a missing item is simply skipped.
            var stopMenuItem = menu.Items.OfType<MenuCommandItem>().FirstOrDefault( i => i.Command == _acquisitionController.StopCommand );
            if (stopMenuItem != null) { stopMenuItem.Command = StopCommand; }

            var startMenuItem = menu.Items.OfType<MenuCommandItem>().FirstOrDefault( i => i.Command == _acquisitionController.StartCommand );
            if (startMenuItem != null) { startMenuItem.Command = StartCommand; }

            var toggleMenuItem = menu.Items.OfType<MenuCommandItem>().FirstOrDefault( i => i.Command == _acquisitionController.TogglePauseCommand );
            if (toggleMenuItem != null) { toggleMenuItem.Command = TogglePauseCommand; }

            var toggleAutoDevicesMenuItem = menu.Items.OfType<MenuCommandItem>().FirstOrDefault( i => i.Command == _acquisitionController.TurnAutoDevicesOnCommand );
            // This item keeps its own command but is given itself as the command parameter.
            if (toggleAutoDevicesMenuItem != null) {toggleAutoDevicesMenuItem.CommandParameter = toggleAutoDevicesMenuItem; }

            return menu;
        }

    }
}
