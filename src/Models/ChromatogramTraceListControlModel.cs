/*
 * Holds the chromatogram definitions and the selected raw file for a trace list control and
 * supports copying through ICloneable. Clone gives the copy its own collection of cloned
 * definitions, so editing them leaves the source alone, while the raw file object stays shared by
 * both. SetChromatogramDefinitions swaps in a whole new collection built from an array.
 */
namespace BrimerelFisher.Xcalibur.HomePage.Models
{
    using System;
    using System.Collections.ObjectModel;

    using BrimerelFisher.CommonCore.Data.Interfaces;

    [Serializable]
    public class ChromatogramTraceListControlModel : ICloneable
    {
        #region Fields

        private Collection<ChromatogramDefinition> _chromatogramDefinitions;

        private IRawDataPlus _selectedRawFile;

        #endregion

        #region Constructors and Destructors

        public ChromatogramTraceListControlModel()
        {
            // Both fields start null, so ChromatogramDefinitions returns null until assigned;
            // Clone turns a null list into an empty collection.
            _chromatogramDefinitions = null;                                   

            _selectedRawFile = null;
           
        }

        #endregion

        #region Public Properties

        public Collection<ChromatogramDefinition> ChromatogramDefinitions
        {
            get
            {
                return _chromatogramDefinitions;
            }

            set
            {
                _chromatogramDefinitions = value;
            }
        }

        public IRawDataPlus SelectedRawFile
        {
            get
            {
                return _selectedRawFile;
            }

            set
            {
                _selectedRawFile = value;
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Make a deep clone of the model
        /// </summary>
        /// <returns>
        /// deep clone model
        /// </returns>
        public object Clone()
        {
            // MemberwiseClone copies both fields by reference; only the definitions are replaced
            // afterwards.
            ChromatogramTraceListControlModel clone = (ChromatogramTraceListControlModel)MemberwiseClone();

            // Now fix up the ChromatogramDefinitions list
            Collection<ChromatogramDefinition> originalDefinitions = _chromatogramDefinitions;
            Collection<ChromatogramDefinition> newDefinitions = new Collection<ChromatogramDefinition>();
            if (originalDefinitions != null)
            {
                foreach (ChromatogramDefinition chromatogramDefinition in originalDefinitions)
                {
                    newDefinitions.Add((ChromatogramDefinition)chromatogramDefinition.Clone());
                }
            }

            clone._chromatogramDefinitions = newDefinitions;

            return clone;
        }

        /// <summary>
        /// Sets the chromatogram definition.
        /// </summary>
        /// <param name="chromatogramDefinitions">The chromatogram definition.</param>
        public void SetChromatogramDefinitions(ChromatogramDefinition[] chromatogramDefinitions)
        {
            // The Collection constructor wraps the array instead of copying it, so element changes
            // in the array show through, Add or Remove throws NotSupportedException because arrays
            // are fixed-size, and a null array throws ArgumentNullException.
            _chromatogramDefinitions = new Collection<ChromatogramDefinition>(chromatogramDefinitions);
        }

        #endregion
    }
}
