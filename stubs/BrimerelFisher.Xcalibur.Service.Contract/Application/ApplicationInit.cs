// Stand-in for the application start contracts of the instrument software (not available here);
// see README.md.
using System;
using System.ComponentModel.Composition;

namespace BrimerelFisher.Xcalibur.Service.Contract.Application
{
    /// <summary>
    /// The metadata of an <see cref="IApplicationInit"/> export.
    /// </summary>
    public interface IApplicationInitAttribute
    {
        /// <summary>
        /// Parts run in ascending order.
        /// </summary>
        int InitOrder { get; }
    }

    /// <summary>
    /// Gives an <see cref="IApplicationInit"/> export its place in the start order.
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ApplicationInitAttribute : Attribute, IApplicationInitAttribute
    {
        /// <summary>
        /// Creates the attribute with the part's place in the start order.
        /// </summary>
        public ApplicationInitAttribute(int initOrder)
        {
            InitOrder = initOrder;
        }

        /// <inheritdoc />
        public int InitOrder { get; }
    }
}
