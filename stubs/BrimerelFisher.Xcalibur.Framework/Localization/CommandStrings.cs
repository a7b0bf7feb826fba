// Stand-in for the localized strings of the instrument software (not available here): the texts
// are read from the resource file of the same name; see README.md.
using System.Globalization;
using System.Resources;

namespace BrimerelFisher.Xcalibur.Localization
{
    /// <summary>
    /// The localized texts of the command.
    /// </summary>
    public static class CommandStrings
    {
        /// <summary>
        /// The resources the texts are read from.
        /// </summary>
        public static ResourceManager ResourceManager { get; } = new ResourceManager(typeof(CommandStrings).FullName, typeof(CommandStrings).Assembly);

        /// <summary>
        /// The culture the texts are read for; null means the current UI culture.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        public static string Action_AutoDevicesOn_MenuLabel => Get(nameof(Action_AutoDevicesOn_MenuLabel));

        public static string Action_BatchReprocess_MenuLabel => Get(nameof(Action_BatchReprocess_MenuLabel));

        public static string Action_DevicesOff_MenuLabel => Get(nameof(Action_DevicesOff_MenuLabel));

        public static string Action_DevicesOn_MenuLabel => Get(nameof(Action_DevicesOn_MenuLabel));

        public static string Action_DevicesStandby_MenuLabel => Get(nameof(Action_DevicesStandby_MenuLabel));

        public static string Action_EasyCard_MenuLabel => Get(nameof(Action_EasyCard_MenuLabel));

        public static string Action_OpenFile_MenuLabel => Get(nameof(Action_OpenFile_MenuLabel));

        public static string Action_PauseAnalysis_MenuLabel => Get(nameof(Action_PauseAnalysis_MenuLabel));

        public static string Action_RestartAcqSvc_MenuLabel => Get(nameof(Action_RestartAcqSvc_MenuLabel));

        public static string Action_RunSample_MenuLabel => Get(nameof(Action_RunSample_MenuLabel));

        public static string Action_RunSequence_MenuLabel => Get(nameof(Action_RunSequence_MenuLabel));

        public static string Action_SaveSequenceWithValidationErrorsOff_MenuLabel => Get(nameof(Action_SaveSequenceWithValidationErrorsOff_MenuLabel));

        public static string Action_SaveSequenceWithValidationErrorsOn_MenuLabel => Get(nameof(Action_SaveSequenceWithValidationErrorsOn_MenuLabel));

        public static string Action_StartAnalysis_MenuLabel => Get(nameof(Action_StartAnalysis_MenuLabel));

        public static string Action_StopAnalysis_MenuLabel => Get(nameof(Action_StopAnalysis_MenuLabel));

        public static string Action_TopMenu_MenuLabel => Get(nameof(Action_TopMenu_MenuLabel));

        public static string Change_ColumnArrangement_MenuLabel => Get(nameof(Change_ColumnArrangement_MenuLabel));

        public static string Change_TopMenu_MenuLabel => Get(nameof(Change_TopMenu_MenuLabel));

        public static string Change_TrayName_MenuLabel => Get(nameof(Change_TrayName_MenuLabel));

        public static string Change_UserLabels_MenuLabel => Get(nameof(Change_UserLabels_MenuLabel));

        public static string Edit_Browse_MenuLabel => Get(nameof(Edit_Browse_MenuLabel));

        public static string Edit_Clear_MenuLabel => Get(nameof(Edit_Clear_MenuLabel));

        public static string Edit_Copy_MenuLabel => Get(nameof(Edit_Copy_MenuLabel));

        public static string Edit_Delete_MenuLabel => Get(nameof(Edit_Delete_MenuLabel));

        public static string Edit_FillDown_MenuLabel => Get(nameof(Edit_FillDown_MenuLabel));

        public static string Edit_Goto_MenuLabel => Get(nameof(Edit_Goto_MenuLabel));

        public static string Edit_Insert_MenuLabel => Get(nameof(Edit_Insert_MenuLabel));

        public static string Edit_Paste_MenuLabel => Get(nameof(Edit_Paste_MenuLabel));

        public static string Edit_TopMenu_MenuLabel => Get(nameof(Edit_TopMenu_MenuLabel));

        public static string Edit_Undo_MenuLabel => Get(nameof(Edit_Undo_MenuLabel));

        public static string File_ChangeStudyName_MenuLabel => Get(nameof(File_ChangeStudyName_MenuLabel));

        public static string File_ExportSequence_MenuLabel => Get(nameof(File_ExportSequence_MenuLabel));

        public static string File_ImportSequence_MenuLabel => Get(nameof(File_ImportSequence_MenuLabel));

        public static string File_New_MenuLabel => Get(nameof(File_New_MenuLabel));

        public static string File_Open_MenuLabel => Get(nameof(File_Open_MenuLabel));

        public static string File_PageSetup_MenuLabel => Get(nameof(File_PageSetup_MenuLabel));

        public static string File_PrintPreview_MenuLabel => Get(nameof(File_PrintPreview_MenuLabel));

        public static string File_Print_MenuLabel => Get(nameof(File_Print_MenuLabel));

        public static string File_RecentFile_MenuLabel => Get(nameof(File_RecentFile_MenuLabel));

        public static string File_SaveAs_MenuLabel => Get(nameof(File_SaveAs_MenuLabel));

        public static string File_Save_MenuLabel => Get(nameof(File_Save_MenuLabel));

        public static string File_TopMenu_MenuLabel => Get(nameof(File_TopMenu_MenuLabel));

        public static string File_ViewAuditTrail_MenuLabel => Get(nameof(File_ViewAuditTrail_MenuLabel));

        public static string Help_About => Get(nameof(Help_About));

        public static string Help_AutoMS_MenuLabel => Get(nameof(Help_AutoMS_MenuLabel));

        public static string Help_Glossary_MenuLabel => Get(nameof(Help_Glossary_MenuLabel));

        public static string Help_HomePage_MenuLabel => Get(nameof(Help_HomePage_MenuLabel));

        public static string Help_RealtimePlotView_MenuLabel => Get(nameof(Help_RealtimePlotView_MenuLabel));

        public static string Help_ReportAnIssue => Get(nameof(Help_ReportAnIssue));

        public static string Help_ReportAnIssue_Maito => Get(nameof(Help_ReportAnIssue_Maito));

        public static string Help_SequenceSetup_MenuLabel => Get(nameof(Help_SequenceSetup_MenuLabel));

        public static string Help_TopMenu_MenuLabel => Get(nameof(Help_TopMenu_MenuLabel));

        public static string Help_UseOnline_MenuLabel => Get(nameof(Help_UseOnline_MenuLabel));

        public static string Help_Xcalibur_MenuLabel => Get(nameof(Help_Xcalibur_MenuLabel));

        public static string RTD_DisplayAll_ToolBarLabel => Get(nameof(RTD_DisplayAll_ToolBarLabel));

        public static string RTD_Help_ToolBarLabel => Get(nameof(RTD_Help_ToolBarLabel));

        public static string RTD_LockDisplaySpectrum_ToolBarLabel => Get(nameof(RTD_LockDisplaySpectrum_ToolBarLabel));

        public static string RTD_LockDisplay_ToolBarLabel => Get(nameof(RTD_LockDisplay_ToolBarLabel));

        public static string RTD_Normalize_ToolBarLabel => Get(nameof(RTD_Normalize_ToolBarLabel));

        public static string RTD_PauseAnalysis_ToolBarLabel => Get(nameof(RTD_PauseAnalysis_ToolBarLabel));

        public static string RTD_ShowNext_ToolBarLabel => Get(nameof(RTD_ShowNext_ToolBarLabel));

        public static string RTD_ShowPrevious_ToolBarLabel => Get(nameof(RTD_ShowPrevious_ToolBarLabel));

        public static string RTD_ShowSpectrum_ToolBarLabel => Get(nameof(RTD_ShowSpectrum_ToolBarLabel));

        public static string RTD_StartAnalysis_ToolBarLabel => Get(nameof(RTD_StartAnalysis_ToolBarLabel));

        public static string RTD_StopAnalysis_ToolBarLabel => Get(nameof(RTD_StopAnalysis_ToolBarLabel));

        public static string RTD_UnLockDisplay_ToolBarLabel => Get(nameof(RTD_UnLockDisplay_ToolBarLabel));

        public static string RTD_View_DisplayOptions_MenuLabel => Get(nameof(RTD_View_DisplayOptions_MenuLabel));

        public static string RTD_View_LockDisplay_MenuLabel => Get(nameof(RTD_View_LockDisplay_MenuLabel));

        public static string RTD_View_ShowSpectrumTrace_MenuLabel => Get(nameof(RTD_View_ShowSpectrumTrace_MenuLabel));

        public static string RTD_ZoomInX_ToolBarLabel => Get(nameof(RTD_ZoomInX_ToolBarLabel));

        public static string RTD_ZoomInY_ToolBarLabel => Get(nameof(RTD_ZoomInY_ToolBarLabel));

        public static string RTD_ZoomOutX_ToolBarLabel => Get(nameof(RTD_ZoomOutX_ToolBarLabel));

        public static string RTD_ZoomOutY_ToolBarLabel => Get(nameof(RTD_ZoomOutY_ToolBarLabel));

        public static string SEQ_BatchReprocess_ToolBarLabel => Get(nameof(SEQ_BatchReprocess_ToolBarLabel));

        public static string SEQ_Browse_ToolBarLabel => Get(nameof(SEQ_Browse_ToolBarLabel));

        public static string SEQ_ColumnArrangements_ToolBarLabel => Get(nameof(SEQ_ColumnArrangements_ToolBarLabel));

        public static string SEQ_Copy_ToolBarLabel => Get(nameof(SEQ_Copy_ToolBarLabel));

        public static string SEQ_FillDown_ToolBarLabel => Get(nameof(SEQ_FillDown_ToolBarLabel));

        public static string SEQ_Help_ToolBarLabele => Get(nameof(SEQ_Help_ToolBarLabele));

        public static string SEQ_New_ToolBarLabel => Get(nameof(SEQ_New_ToolBarLabel));

        public static string SEQ_Open_ToolBarLabel => Get(nameof(SEQ_Open_ToolBarLabel));

        public static string SEQ_Paste_ToolBarLabel => Get(nameof(SEQ_Paste_ToolBarLabel));

        public static string SEQ_PauseAnalysis_ToolBarLabel => Get(nameof(SEQ_PauseAnalysis_ToolBarLabel));

        public static string SEQ_RunSample_ToolBarLabel => Get(nameof(SEQ_RunSample_ToolBarLabel));

        public static string SEQ_RunSequence_ToolBarLabele => Get(nameof(SEQ_RunSequence_ToolBarLabele));

        public static string SEQ_Save_ToolBarLabel => Get(nameof(SEQ_Save_ToolBarLabel));

        public static string SEQ_StartAnalysis_ToolBarLabel => Get(nameof(SEQ_StartAnalysis_ToolBarLabel));

        public static string SEQ_StopAnalysis_ToolBarLabel => Get(nameof(SEQ_StopAnalysis_ToolBarLabel));

        public static string SEQ_Undo_ToolBarLabel => Get(nameof(SEQ_Undo_ToolBarLabel));

        public static string SEQ_UserLabels_ToolBarLabel => Get(nameof(SEQ_UserLabels_ToolBarLabel));

        public static string SequenceContextMenu_BrowseFile => Get(nameof(SequenceContextMenu_BrowseFile));

        public static string SequenceContextMenu_ClearRows => Get(nameof(SequenceContextMenu_ClearRows));

        public static string SequenceContextMenu_CopyRows => Get(nameof(SequenceContextMenu_CopyRows));

        public static string SequenceContextMenu_DeleteRows => Get(nameof(SequenceContextMenu_DeleteRows));

        public static string SequenceContextMenu_InsertRow => Get(nameof(SequenceContextMenu_InsertRow));

        public static string SequenceContextMenu_OpenFile => Get(nameof(SequenceContextMenu_OpenFile));

        public static string SequenceContextMenu_PasteRows => Get(nameof(SequenceContextMenu_PasteRows));

        public static string Stop_Experiment_Command => Get(nameof(Stop_Experiment_Command));

        public static string Toolbar_Restart_AcqSvc_Description => Get(nameof(Toolbar_Restart_AcqSvc_Description));

        public static string View_AutoMSView_MenuLabel => Get(nameof(View_AutoMSView_MenuLabel));

        public static string View_RealtimePlotView_MenuLabel => Get(nameof(View_RealtimePlotView_MenuLabel));

        public static string View_SequenceSetupView_MenuLabel => Get(nameof(View_SequenceSetupView_MenuLabel));

        public static string View_TopMenu_MenuLabel => Get(nameof(View_TopMenu_MenuLabel));

        private static string Get(string name) => ResourceManager.GetString(name, Culture);
    }
}
