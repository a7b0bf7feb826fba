/*
 * Names keys for a data-set display list; only SelectedName carries an EnumMember value, which
 * RegistryConstants.GetDataSetSelectedNameKey reads by reflection, so dropping it makes that
 * method return null.
 */
using System.ComponentModel;
using System.Runtime.Serialization;


namespace BrimerelFisher.Xcalibur.HomePage.Constants
{
    internal enum DataSetDisplayListKey
    {
        /// <summary>
        /// ows the Study Display List
        /// </summary>
        [EnumMemberAttribute(Value = "Selected Name"), Description("Selected Name")]
        SelectedName,

        [Description("TotalCount")]
        TotalCount,

        [Description("DataSetName0")]
        DataSetName0,

        [Description("DataSetName")]
        DataSetName

    }
    
}
