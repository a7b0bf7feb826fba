/*
 * Supplies the Help menu and its commands for the main window, exported through MEF as
 * IMainWindowHelpController. The importing constructor copies the needed services out of
 * IViewDefaultServices and wraps each handler in a RelayCommand. It then builds one Help menu
 * group and merges it into the menu service. Four handlers forward to the help service, either by
 * topic or for the whole help file. One handler assembles and shows the About box, and one starts
 * a process and reports a failure through a message box.
 */
using BrimerelFisher.UXLibrary.Common;
using BrimerelFisher.UXLibrary.Common.Services;
using BrimerelFisher.UXLibrary.Controls.Branding;
using BrimerelFisher.Xcalibur.Framework.UI.Helps;
using BrimerelFisher.Xcalibur.Framework.UI.Menu;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.HomePage.Models;
using BrimerelFisher.Xcalibur.Localization;
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace BrimerelFisher.Xcalibur.HomePage.ViewModels.Main
{
   /// <summary>
   /// MEF creates this class through the constructor marked ImportingConstructor, and each instance
   /// builds and merges its own Help menu.
   /// </summary>
   [Export(typeof(IMainWindowHelpController))]
   internal class MainWindowHelpController : IMainWindowHelpController
   {
      #region Fields

      /// <summary>
      /// Each service is read once from the default services bundle and held for the lifetime of
      /// the controller.
      /// </summary>
      private readonly IShowHelpService _showHelpService;
      private readonly IMessageBoxService _messageBoxService;
      private readonly IModalDialogService _dialogService;
      private readonly IApplicationController _applicationController;
      private readonly IMenuService _menuService;

      #endregion Fields

      #region Constructors

      [ImportingConstructor]
      public MainWindowHelpController(IViewDefaultServices viewDefaultServices)
      {
         _applicationController = viewDefaultServices.ApplicationController;
         _dialogService = viewDefaultServices.DialogService;
         _messageBoxService = viewDefaultServices.MessageBoxService;
         _showHelpService = viewDefaultServices.ShowHelpService;
         _menuService = viewDefaultServices.MenuService;

         // The commands must be assigned before BuildHelpMenu runs, because each menu item copies
         // the command property's current value; building the menu earlier would attach null
         // commands.
         HomePageHelpCommand = new RelayCommand(HomePageHelpCommandExecute);
         XCaliburHelpCommand = new RelayCommand(XCaliburHelpCommandExecute);
         HelpGlossaryCommand = new RelayCommand(HelpGlossaryCommandExecute);
         HowToUseHelpCommand = new RelayCommand(HowToUseHelpCommandExecute);
         PresentAboutBoxCommand = new RelayCommand(PresentAboutBoxCommandExecute);
         ReportAnIssueCommand = new RelayCommand(ReportAnIssueCommandExecute);

         BuildHelpMenu();
      }

      #endregion Constructors

      #region Methods

      #region Public Methods

      /// <summary>
      /// These get-only properties are set once in the constructor, and the Help menu items hold
      /// these same command instances.
      /// </summary>
      public ICommand HomePageHelpCommand { get; }
      public ICommand XCaliburHelpCommand { get; }
      public ICommand HelpGlossaryCommand { get; }
      public ICommand HowToUseHelpCommand { get; }
      public ICommand PresentAboutBoxCommand { get; }
      public ICommand ReportAnIssueCommand { get; }

      #endregion Public Methods

      #region Private Methods

      private void HowToUseHelpCommandExecute()
      {
         _showHelpService.ShowHelpByTopic(ApplicationHelpTopics.HelpContext_HowToUseHelp);
      }

      /// <summary>
      /// Opens the help file without a topic, unlike the other three help handlers, which each pass
      /// a topic constant.
      /// </summary>
      private void XCaliburHelpCommandExecute()
      {
         _showHelpService.ShowHelpFile();
      }

      private void HelpGlossaryCommandExecute()
      {
         _showHelpService.ShowHelpByTopic(ApplicationHelpTopics.HelpContext_Glossary);
      }

      private void HomePageHelpCommandExecute()
      {
         _showHelpService.ShowHelpByTopic(ApplicationHelpTopics.HelpContext_HomePageHelp);
      }

      private void ReportAnIssueCommandExecute()
      {
         // Any exception thrown while starting the process is caught and shown as an error message
         // box titled with the application title.
         try
         {
            // Open a new e-mail from the mailto link.
            Process p = new Process();
            // The resource string itself is passed as the file name of the process to start.
            p.StartInfo.FileName = CommandStrings.Help_ReportAnIssue_Maito;
            p.Start();
         }
         catch (Exception)
         {
            _messageBoxService.Show(ErrorStrings.AboutBoxReportAnIssueError,
                                    AppStrings.ApplicationTitle,
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error);
         }
      }

      /// <summary>
      /// Builds the About box from the build date and version loaded through the application
      /// controller, with the title and product name both set to the application title.
      /// </summary>
      private void PresentAboutBoxCommandExecute()
      {
         // Load
         AboutBoxInfoModel info = _applicationController.LoadAboutBoxInfo();

         IProductInformation product = new ProductInformation() {
            Title = AppStrings.ApplicationTitle,
            ProductName = AppStrings.ApplicationTitle,
            BuildDate = info.BuildDate,
            Version = info.Version
         };

         IVersionInformationPresenter componentVersionInformationPresenter = new VersionInformationPresenter();
         // The EULA text comes from a resource string parsed as RTF.
         IEulaPresenter eulaPresenter = EulaPresenter.CreateFromRtf(AppStrings.EULA);

         // Present
         IAboutBoxPresenter aboutBoxPresenter = new AboutBoxPresenter(_dialogService, HeaderImgSrcFunc, product, componentVersionInformationPresenter, eulaPresenter);
         // The header image is passed as a method group, so the bitmap is created only when the
         // presenter calls it, not at this point.
         aboutBoxPresenter.PresentAboutBox();
      }

      /// <summary>
      /// Loads the About box header as a BitmapImage from a relative URI resource string, creating
      /// a new image on every call.
      /// </summary>
      private ImageSource HeaderImgSrcFunc()
      {
         BitmapImage img = new BitmapImage(new Uri(AppStrings.AboutBoxImg, UriKind.Relative));
         return img;
      }

      /// <summary>
      /// Creates one top-level Help group with Order 60 and fills it with five commands and three
      /// separators. The Order values rise with gaps, and the separators at 30, 90 and 110 divide
      /// home-page help, general help, the About box and issue reporting.
      /// </summary>
      private void BuildHelpMenu()
      {
         // Build the Help Menu only one time...
         MenuGroupItem menuHelp = _menuService.CreateMenuGroupItem();
         menuHelp.DisplayName = CommandStrings.Help_TopMenu_MenuLabel;
         menuHelp.Order = 60;

         MenuCommandItem cmdHelpHomePage = _menuService.CreateMenuCommandItem();
         cmdHelpHomePage.DisplayName = CommandStrings.Help_HomePage_MenuLabel;
         cmdHelpHomePage.Command = HomePageHelpCommand;
         cmdHelpHomePage.Order = 10;
         menuHelp.Items.Add(cmdHelpHomePage);

         MenuSeparatorItem separatorItem1 = _menuService.CreateMenuSeparatorItem();
         separatorItem1.Order = 30;
         menuHelp.Items.Add(separatorItem1);

         MenuCommandItem cmdHelpXcalibur = _menuService.CreateMenuCommandItem();
         cmdHelpXcalibur.DisplayName = CommandStrings.Help_Xcalibur_MenuLabel;
         cmdHelpXcalibur.Command = XCaliburHelpCommand;
         cmdHelpXcalibur.Order = 40;
         menuHelp.Items.Add(cmdHelpXcalibur);

         MenuCommandItem cmdHelpGlossary = _menuService.CreateMenuCommandItem();
         cmdHelpGlossary.DisplayName = CommandStrings.Help_Glossary_MenuLabel;
         cmdHelpGlossary.Command = HelpGlossaryCommand;
         cmdHelpGlossary.Order = 50;
         menuHelp.Items.Add(cmdHelpGlossary);

         MenuCommandItem cmdUseOnline = _menuService.CreateMenuCommandItem();
         cmdUseOnline.DisplayName = CommandStrings.Help_UseOnline_MenuLabel;
         cmdUseOnline.Command = HowToUseHelpCommand;
         cmdUseOnline.Order = 60;
         menuHelp.Items.Add(cmdUseOnline);

         MenuSeparatorItem separatorItem2 = _menuService.CreateMenuSeparatorItem();
         separatorItem2.Order = 90;
         menuHelp.Items.Add(separatorItem2);

         MenuCommandItem cmdAboutBox = _menuService.CreateMenuCommandItem();
         cmdAboutBox.DisplayName = CommandStrings.Help_About;
         cmdAboutBox.Command = PresentAboutBoxCommand;
         cmdAboutBox.Order = 100;
         menuHelp.Items.Add(cmdAboutBox);

         MenuSeparatorItem separatorItem3 = _menuService.CreateMenuSeparatorItem();
         separatorItem3.Order = 110;
         menuHelp.Items.Add(separatorItem3);

         MenuCommandItem cmdReportAnIssue = _menuService.CreateMenuCommandItem();
         cmdReportAnIssue.DisplayName = CommandStrings.Help_ReportAnIssue;
         cmdReportAnIssue.Command = ReportAnIssueCommand;
         cmdReportAnIssue.Order = 120;
         menuHelp.Items.Add(cmdReportAnIssue);

         // The group is handed to the menu service only after all items are added, wrapped in a
         // single-element array.
         _menuService.MergeMenu(new MenuGroupItem[] { menuHelp });
      }

      #endregion Private Methods

      #endregion Methods
   }
}
