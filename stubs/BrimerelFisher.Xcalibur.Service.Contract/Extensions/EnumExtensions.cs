// Stand-in for the enum helpers of the instrument software (not available here); see README.md.
using System;
using System.ComponentModel;
using System.Linq;

namespace BrimerelFisher.Xcalibur.Service.Contract.Extensions
{
    /// <summary>
    /// Texts of enum values.
    /// </summary>
    public static class EnumExtensions
    {
        /// <summary>
        /// The text of the value's <see cref="DescriptionAttribute"/>; the value's name when it has none.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            var member = value.GetType().GetMember(value.ToString()).FirstOrDefault();
            var description = member?.GetCustomAttributes(typeof(DescriptionAttribute), false).OfType<DescriptionAttribute>().FirstOrDefault();
            return description?.Description ?? value.ToString();
        }
    }
}
