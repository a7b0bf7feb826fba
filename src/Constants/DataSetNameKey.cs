/*
 * Names keys for a data-set entry; only DisplayName has an EnumMember value, read by reflection in
 * RegistryConstants.GetDataSetDisplayNameKey, while the Description texts copy the names.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace BrimerelFisher.Xcalibur.HomePage.Constants
{
    internal enum DataSetNameKey
    {
        /// <summary>
        /// ows the Study Display Name
        /// </summary>
        [EnumMemberAttribute(Value = "Display Name"), Description("Display Name")]
        DisplayName,

        [Description("BlankJob")]
        BlankJob,

        [Description("NumberOfJobs")]
        NumberOfJobs,

        [Description("RestrictSel")]
        RestrictSel
    }
}
