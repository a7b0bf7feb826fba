/*
 * Handles edits made in the sequence grid of the sequence setup view model. For the Vanquish
 * virtual autosampler, row additions, removals, resets and Position edits keep a map from
 * upper-cased vial position to the ID of the row that claimed it. When a vial is released, the
 * rows still showing it are revalidated. Cell changes are written to the audit trail, and in plate
 * run mode a card position change sets the row's instrument method. A permission-gated menu
 * command toggles saving with validation errors and stores the choice in the registry and the
 * audit log. Both editor handlers end, unless they return early, by asking WPF to re-query command
 * availability.
 */
using Infragistics.Windows.Editors;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Brimerel.Xcalibur.Common.Models.GatesheadConfiguration;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.Xcalibur.Framework.Common;
using BrimerelFisher.Xcalibur.Framework.UI.Menu;
using BrimerelFisher.Xcalibur.Framework.UI.Utilities;
using BrimerelFisher.Xcalibur.Framework.UI.ViewModel;
using BrimerelFisher.Xcalibur.Gateshead.Contracts;
using BrimerelFisher.Xcalibur.HomePage.Interfaces;
using BrimerelFisher.Xcalibur.HomePage.Models;
using BrimerelFisher.Xcalibur.InstrumentControlHost;
using BrimerelFisher.Xcalibur.Localization;
using BrimerelFisher.Xcalibur.Sequence.ViewModels;
using BrimerelFisher.Xcalibur.Service.Contract;
using BrimerelFisher.Xcalibur.Service.Contract.Constants;
using BrimerelFisher.Xcalibur.Service.Contract.DataModel;
using BrimerelFisher.Xcalibur.Service.Contract.DataModel.Auditing;
using BrimerelFisher.Xcalibur.Utilities;
using BrimerelFisher.UXLibrary.Common;
using BrimerelFisher.UXLibrary.Common.Logging;

using BrimerelFisher.UXLibrary.Common.Services;
using Brimerel.Xcalibur.Common.Models.Experiment.Capabilities;
using IViewModelFactory = BrimerelFisher.Xcalibur.Framework.UI.ViewModel.IViewModelFactory;
using GhInfoCapability = Brimerel.Xcalibur.Common.Models.Experiment.Capabilities.GhInfoCapability;

namespace BrimerelFisher.Xcalibur.HomePage.ViewModels.Sequence
{
    /// <summary>
    /// Sequence setup view model.
    /// </summary>
    internal partial class SequenceViewModel : ProvideCommandsViewModelBase, ISavable, IGhSavable, IUseTrayName
    {
        /// <summary>
        /// Gets the column labels.
        /// </summary>
        private readonly string[] ColumnLabels =
        {
            SampleColumns.SampleType,
            SampleColumns.FileName,
            SampleColumns.SampleId,
            SampleColumns.Path,
            SampleColumns.InstMeth,
            SampleColumns.ProcMeth,
            SampleColumns.CalibrationFile,
            SampleColumns.Position,
            SampleColumns.InjVol,
            SampleColumns.Level,
            SampleColumns.SampleWeight,
            SampleColumns.SampleVolumn,
            SampleColumns.IstdAmount,
            SampleColumns.DilutionFactor,
            UserLabel1,
            UserLabel2,
            UserLabel3,
            UserLabel4,
            UserLabel5,
            SampleColumns.Comment,
            SampleColumns.SampleName,
            SampleColumns.NanoCardPos
        };

        /// <summary>
        /// Editors the items collection changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void EditorItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // UpdateLcPanelSelectedMethod runs for every collection change, before the autosampler
            // check, so it is not limited to Vanquish.
            UpdateLcPanelSelectedMethod(e);

            // Vial bookkeeping applies only to the Vanquish virtual autosampler; for other types
            // the handler returns here without re-querying commands.
            if (_autosamplerProvider.VirtualType != VirtualAutosamplerType.Vanquish)
            {
                return;
            }

            // Holds the changed row, or null when the item is not a SequenceItemViewModel; the
            // checks below tolerate null.
            SequenceItemViewModel itemViewModel;
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Only the first new item is registered. A row claims its vial only if its
                    // position is non-blank, passes its own validation and has no owner yet. For
                    // example, a row at "a1" is stored under "A1" with its ID, and a later row at
                    // "A1" leaves the first owner in place.
                    itemViewModel = e.NewItems[0] as SequenceItemViewModel;
                    if (_usedValidVials != null)
                    {
                        string error;
                        if (!string.IsNullOrWhiteSpace(itemViewModel?.Position)
                            && itemViewModel.IsPositionValid(out error)
                            && !_usedValidVials.ContainsKey(itemViewModel.Position.ToUpper()))
                        {
                            _usedValidVials.TryAdd(itemViewModel.Position.ToUpper(), itemViewModel.ID);
                        }
                    }

                    break;
                case NotifyCollectionChangedAction.Remove:
                    {
                        // A removed row frees its vial only when it is the recorded owner, so
                        // deleting a duplicate row does not release the vial another row still
                        // holds.
                        itemViewModel = e.OldItems[0] as SequenceItemViewModel;
                        string ownerRowId;
                        if (_usedValidVials != null
                            && itemViewModel?.Position != null
                            && _usedValidVials.TryGetValue(itemViewModel.Position.ToUpper(), out ownerRowId)
                            && ownerRowId == itemViewModel.ID)
                        {
                           
                            _usedValidVials.TryRemove(itemViewModel.Position.ToUpper(), out ownerRowId);
                        }

                        break;
                    }

                // Reset drops every claim; Move and Replace actions have no case and leave the map
                // unchanged.
                case NotifyCollectionChangedAction.Reset:
                    _usedValidVials?.Clear();
                    break;
            }

            // Makes WPF re-evaluate CanExecute on its commands so their states reflect the changed
            // rows.
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Editors the item property value changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ItemPropertyValueChangedArgs" /> instance containing the event data.</param>
        private void EditorItemPropertyValueChanged(object sender, ItemPropertyValueChangedArgs e)
        {
            // Vial tracking runs before the auditing check, so the ownership map stays current
            // even while auditing is skipped. The property name is matched ignoring case.
            if (_autosamplerProvider.VirtualType == VirtualAutosamplerType.Vanquish
                && _usedValidVials != null
                && string.Equals(e.PropertyName, SampleColumns.Position, StringComparison.OrdinalIgnoreCase))
            {
                UpdateUsedValidVialsList(e);
            }

            // When auditing is skipped, everything after vial tracking is skipped too, including
            // the plate-mode method update and the command re-query.
            if (_skipAuditing)
            {
                return;
            }

            if (_gatesHeadViewController != null && _gatesHeadViewController.RunMode == GhInfoCapability.GhRunMode.Plate)
            {
                // Only GhCardPosition edits made outside the row initialization pass change the
                // method, so rows being set up keep the methods they were given.
                if (!_isGatesHeadRowsInitializing && e.PropertyName.Equals("GhCardPosition"))
                {
                    SequenceItemViewModel itemViewModel = e.Item as SequenceItemViewModel;
                    // An item that is not a row ends handling here, so no audit record is written
                    // for it.
                    if (itemViewModel == null)
                    {
                        return;
                    }
                    
                    // The card's method loses its ".meth" text, so "Gradient.meth" becomes
                    // "Gradient"; a card with no method gives null, which is stored as an empty
                    // method.
                    string method = _gatesHeadViewController.GetMethodForCard(e.Value.ToString())?.Replace(".meth", string.Empty);
                    itemViewModel.InstMeth = method ?? string.Empty;
                }
                 
            }

            // A null display name means the property is not logged, but commands are still
            // re-queried.
            var displayName = SampleFieldNameToDisplayName(e.PropertyName);
            if (displayName != null)
            {
                // Old and new row are the same one-based row number, so index 0 is logged as row
                // "1"; null values are logged as empty text.
                var record = new HistoryRecord
                {
                    ChangeType = SequenceEditorStrings.EditChangeType,
                    ItemChanged = displayName,
                    OldValue = ((e.OldValue)?.ToString() ?? string.Empty),
                    NewValue = ((e.Value)?.ToString() ?? string.Empty),
                    OldRow = (e.Index + 1).ToString(),
                    NewRow = (e.Index + 1).ToString()
                };

                // A change between two blank values, such as null to "", is not audited and
                // returns before the command re-query.
                if (string.IsNullOrWhiteSpace(record.OldValue) && string.IsNullOrWhiteSpace(record.NewValue))
                {
                    return;
                }

                // The single record is passed to LogHistoryRecords as a one-element array.
                List<HistoryRecord> records = new List<HistoryRecord>() { record };
                _auditTrailManager.LogHistoryRecords(records.ToArray());
            }

            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Called when the view model is first loaded.
        /// </summary>
        protected override void OnInitialize()
        {
            base.OnInitialize();
            // After base initialization, the sequence is set up by running InitSequenceCommand
            // with the Open bracket type.
            InitSequenceCommand.Execute(BracketType.Open);
        }

        #region ValidVialsLogic

        /// <summary>
        /// Update HashMap.
        /// </summary>
        /// <param name="e">Event.</param>
        private void UpdateUsedValidVialsList(ItemPropertyValueChangedArgs e)
        {
            // Old and new vials are upper-cased to match the map keys, and null becomes empty
            // text.
            string oldVial = e.OldValue?.ToString().ToUpper() ?? string.Empty;
            string newVial = e.Value?.ToString().ToUpper() ?? string.Empty;
            var itemViewModel = e.Item as SequenceItemViewModel;

            if (itemViewModel != null)
            {
                string ownerId;


                // The old vial is released only when the row currently has no Position error and
                // is its recorded owner, so a row flagged as a duplicate cannot release another
                // row's claim.
                if (!itemViewModel.HasError(SampleColumns.Position, out _) && !string.IsNullOrWhiteSpace(oldVial) && _usedValidVials.TryGetValue(oldVial, out ownerId) && ownerId == itemViewModel.ID)
                {
                    _usedValidVials.TryRemove(oldVial, out ownerId);
                }

                // The row claims its current position when its indexer returns blank text for the
                // Position column and the new vial has no owner yet.
                if (string.IsNullOrWhiteSpace(itemViewModel[SampleColumns.Position]) &&
                    !_usedValidVials.TryGetValue(newVial, out ownerId))
                {
                    _usedValidVials.TryAdd(itemViewModel.Position.ToUpper(), itemViewModel.ID);
                }
      
                //stop any recurse error checking
                if (Interlocked.CompareExchange(ref _revalidateVialPositionFlag, 1, 0) == 0)
                {
                    // Only the caller that moves the flag from 0 to 1 runs the loop, and nested
                    // calls made while it is 1 skip it. The finally block sets the flag back to 0
                    // even when a refresh throws.
                    try
                    {
                        if (SequenceEditor.Items != null)
                        {
                            string position = SampleColumns.Position;
                            // The next autosampler vial is fetched once, with empty arguments, and
                            // reused for every refreshed row.
                            var nextAutosamplerVial = _autosamplerProvider.GetNextAutosamplerVial(string.Empty, string.Empty);
                            // Each row whose position equals the released old vial, ignoring case,
                            // has its Position refreshed with validation, so rows that shared that
                            // vial are checked again.
                            foreach (var item in SequenceEditor.Items)
                            {
                                if (item != null &&
                                    !string.IsNullOrWhiteSpace(oldVial) &&
                                    !string.IsNullOrWhiteSpace(item.Position) &&
                                    string.Compare(oldVial, item.Position, StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    item.RefreshProperty(position, nextAutosamplerVial, true);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors during revalidation are logged and not rethrown, so the edit that
                        // triggered them still stands.
                        _logger?.LogError(ex);
                    }
                    finally
                    {
                        Interlocked.Exchange(ref _revalidateVialPositionFlag, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Revalidate Vials.
        /// </summary>
        private void RevalidateVials()
        {
            // All claims are dropped before every row's position is refreshed.
            _usedValidVials?.Clear();
            RefreshAllVialPosition();
        }

        /// <summary>
        /// Refresh all vial positions.
        /// </summary>
        private void RefreshAllVialPosition()
        {
            // Runs for the Vanquish type and when the virtual type is None; other types leave the
            // rows untouched.
            if (_autosamplerProvider.VirtualType == VirtualAutosamplerType.Vanquish
                || _autosamplerProvider.VirtualType == VirtualAutosamplerType.None)
            {
                if (SequenceEditor?.Items != null)
                {
                    string position = SampleColumns.Position;
                    // Injection volume limits and the next vial are read once, then pushed onto
                    // every row before it is revalidated.
                    double? lowVol = _autosamplerProvider?.GetInjectionVolumeLowLimit();
                    double? highVol = _autosamplerProvider?.GetInjectionVolumeHighLimit();
                    string nextVial = _autosamplerProvider.GetNextAutosamplerVial(string.Empty, string.Empty);
                    foreach (var item in SequenceEditor.Items)
                    {
                        if (item != null)
                        {
                            item.InjectionVolumeHigh = highVol.Value;
                            item.InjectionVolumeLow = lowVol.Value;
                            string info;
                            // A row with an InjVol error has that column refreshed with an empty
                            // value and false. Every row then refreshes Position with the next
                            // vial and true.
                            if (item.HasError("InjVol", out info))
                            {
                                item.RefreshProperty("InjVol", string.Empty, false);
                            }
                            item.RefreshProperty(position, nextVial, true);
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Work out if the Save Sequence With Validation Errors command can execute
        /// </summary>
        /// <param name="menuItemSaveSequenceWithValidationErrorsOn">
        /// Menu Item for Save sequence with Validation errors.
        /// </param>
        /// <returns>
        /// False is unable to execute and true if it can execute
        /// </returns>
        private bool TurnSaveSequenceWithValidationErrorsOnCommandCanExecute(object menuItemSaveSequenceWithValidationErrorsOn)
        {
            // Availability depends only on the user not being forbidden control 57605, the same ID
            // checked on execute and in IsSaveWithValidationErrorsOnWithPermission.
            bool isForbidden = _accessPermissionCheck.IsControlForbidden(57605u);
            return !isForbidden;
        }

        /// <summary>
        /// Turn saving a sequence with validation errors on.
        /// </summary>
        /// <param name="menuItemSaveSequenceWithValidationErrorsOn">
        /// Menu Item for Save sequence with Validation errors.
        /// </param>
        private void TurnSaveSequenceWithValidationErrorsOnCommandExecute(object menuItemSaveSequenceWithValidationErrorsOn)
        {
            // A failed identity check leaves the setting, the menu label, the registry and the
            // audit trail unchanged.
            if (_accessPermissionCheck.IdCheckForUser(57605u, AuthorizationEventStrings.FileSaveWithValidationErrors, "", false) == false)
            {
                return;
            }

            MenuCommandItem menuItem = menuItemSaveSequenceWithValidationErrorsOn as MenuCommandItem;

            try
            {
                // The new setting is taken from the menu item's checked state. With no menu item
                // the setting turns off, and nothing is persisted or audited.
                IsSaveSequenceWithValidationErrorsOn = menuItem?.IsChecked ?? false;
                if (menuItem != null)
                {
                    // Label, registry and audit entry are updated in that order. An exception in
                    // any step is logged and skips the later steps, while the in-memory flag keeps
                    // its new value.
                    menuItem.DisplayName = this.GetSequenceWithValidationErrorsOnDisplayName(IsSaveSequenceWithValidationErrorsOn);
                    string auditLabelMessage = IsSaveSequenceWithValidationErrorsOn ? AuditTrailStrings.SaveWithValidationErrorsOn : AuditTrailStrings.SaveWithValidationErrorsOff;

                    // Write to the registry ready to be used when the sequence editor is loaded next.
                    _legacyRegistryProvider.WriteSaveSequenceWithValidationErrorsOnToRegistry(IsSaveSequenceWithValidationErrorsOn);

                    // Also write this information to the audit log.
                   _auditTrailManager.LogEventRecordAndCommit(auditLabelMessage, "", "");
                }
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex);
            }
        }

        /// <summary>
        /// Gets save sequence with validation errors display name.
        /// </summary>
        /// <param name="isSelectedOn">Menu item select status.</param>
        /// <returns>The Display name for the menu item.</returns>
        private string GetSequenceWithValidationErrorsOnDisplayName(bool isSelectedOn)
        {
            // False gives the Off menu label and true gives the On label.
            if (!isSelectedOn)
            {
                return CommandStrings.Action_SaveSequenceWithValidationErrorsOff_MenuLabel;
            }

            return CommandStrings.Action_SaveSequenceWithValidationErrorsOn_MenuLabel;
        }

        /// <summary>
        /// Saving of a sequence with validation error is on, and they have permission.
        /// </summary>
        /// <returns>True for yes, else false.</returns>
        private bool IsSaveWithValidationErrorsOnWithPermission()
        {
            // The stored setting and the permission must both hold, so a forbidden user cannot
            // save with errors even when the registry says on.
            return _legacyRegistryProvider.RetrieveSaveSequenceWithValidationErrorsOnFromRegistry() && !_accessPermissionCheck.IsControlForbidden(57605u);
        }

        /// <summary>
        /// Helper for Create new sequence.
        /// </summary>
        /// <returns>The default directory.</returns>
        private string GetDefaultMethodsFolder()
        {
            string result = string.Empty;
            // The empty starting value is always replaced by the MethodsFolders setting read from
            // the registry.
            DefaultFoldersSettingsModel defaultFoldersSettings = _legacyRegistryProvider.RetrieveDefaultFoldersSettingsFromRegistry();
            result = defaultFoldersSettings.MethodsFolders;
            return result;
        }

        /// <summary>
        /// Check to see if the virtual auto sampler is enabled.
        /// </summary>
        /// <returns>
        /// True if connected to vanquish.
        /// </returns>
        private bool IsVanquishAutosampler()
        {
            // True only for the Vanquish virtual type; None and every other type give false.
            return _autosamplerProvider.VirtualType == VirtualAutosamplerType.Vanquish;
        }

        /// <summary>
        /// The column order item class.
        /// </summary>
        private class ColumnOrderItem
        {
            /// <summary>
            /// Gets or sets the column label.
            /// </summary>
            public string ColumnLabel { get; set; }

            /// <summary>
            /// Gets or sets the order.
            /// </summary>
            public int Order { get; set; }

            /// <summary>
            /// Gets or sets the width.
            /// </summary>
            public int Width { get; set; }

            /// <summary>
            /// Gets or sets the column name.
            /// </summary>
            public string ColumnName { get; set; }

        }
    }
}
