/*
 * Builds the toolbar button that restarts the acquisition service and keeps its tooltip and icon
 * in step with the acquisition controller. On creation, the controller supplies the tooltip text
 * and three flags, and the button gets the controller's restart command. The controller's
 * RefreshRestartAcqSvcToolbarIcon event then rewrites the tooltip and icon through
 * WpfUtils.SafeInvoke each time it fires. The shared helper chooses between a normal and an error
 * image pair and applies the user's icon-size setting.
 */
using BrimerelFisher.Xcalibur.Framework.UI;
using BrimerelFisher.Xcalibur.Framework.UI.ToolBar;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;

namespace BrimerelFisher.Xcalibur.HomePage.ViewModels
{
    internal class CommonToolbarItems
    {
        public static ToolBarCommandItem CreateRestartAcqSvcToolbarButton(IToolBarService toolbarService,
            IApplicationController applicationController, IAcquisitionController acquisitionController)
        {
            var toolBarItem = toolbarService.CreateToolBarCommandItem();
            toolBarItem.DisplayName = acquisitionController.RestartAcqSvcTooltip(out var canRestart,
                out var isApplicationActivelyCheckingService, out var isRestartPending);
            toolBarItem.Command = acquisitionController.RestartAcquisitionServiceOnCommand;
            // The button starts hidden, and nothing here makes it visible.
            toolBarItem.IsVisible = false;
            // The normal icon is shown only when a restart is possible, no check is running and no
            // restart is pending. For example, canRestart true with isRestartPending true shows
            // the error icon until the next refresh event.
            UpdateRestartAcqSvcToolbarIcon(applicationController,
                canRestart && !isApplicationActivelyCheckingService && !isRestartPending, toolBarItem);

            //Set Required event to handle restart AcqSvc re-check process
            acquisitionController.RefreshRestartAcqSvcToolbarIcon += (isServiceRunning, message) =>
            {
                WpfUtils.SafeInvoke(() =>
                {
                    toolBarItem.DisplayName = message;
                    UpdateRestartAcqSvcToolbarIcon(applicationController, isServiceRunning, toolBarItem);
                });
            };
            return toolBarItem;
        }

        private static void UpdateRestartAcqSvcToolbarIcon(IApplicationController applicationController,
            bool isServiceRunning, ToolBarCommandItem toolBarItem)
        {
            if (isServiceRunning)
            {
                toolBarItem.RegularImageSource = "/Resources/Images/Toolbar_Restart_AcqSvc.png";
                toolBarItem.LargeImageSource = "/Resources/Images/Toolbar_Restart_AcqSvc_Large.png";
            }
            else
            {
                toolBarItem.RegularImageSource = "/Resources/Images/Toolbar_RestartError_AcqSvc.png";
                toolBarItem.LargeImageSource = "/Resources/Images/Toolbar_RestartError_AcqSvc_Large.png";
            }

            // A missing controller or missing user settings falls back to large icons.
            toolBarItem.ChangeImage(applicationController?.UserSettings?.ShowLargeIcons ?? true);
        }
    }
}
