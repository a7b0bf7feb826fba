// Stand-in for the value proxy of the service contracts (not available here); see README.md.
using System;

namespace Brimerel.Xcalibur.Service.Contracts.Common
{
    /// <summary>
    /// Reads and writes one value held by some other object (e.g. the cell being edited).
    /// </summary>
    public interface IValueProxy
    {
        object Value { get; set; }

        /// <summary>
        /// The value as text.
        /// </summary>
        string Text { get; }
    }

    /// <summary>
    /// A value proxy over a target object with the given accessors.
    /// </summary>
    public class ValueProxy<TTarget, TValue> : IValueProxy
    {
        private readonly TTarget _target;
        private readonly Action<TTarget, TValue> _setValue;
        private readonly Func<TTarget, TValue> _getValue;
        private readonly Func<TTarget, string> _getText;

        /// <summary>
        /// Creates the proxy of the target's value.
        /// </summary>
        public ValueProxy(TTarget target, Action<TTarget, TValue> setValue, Func<TTarget, TValue> getValue, Func<TTarget, string> getText)
        {
            _target = target;
            _setValue = setValue;
            _getValue = getValue;
            _getText = getText;
        }

        public TValue Value
        {
            get => _getValue(_target);
            set => _setValue(_target, value);
        }

        /// <inheritdoc />
        object IValueProxy.Value
        {
            get => Value;
            set => Value = (TValue)value;
        }

        /// <inheritdoc />
        public string Text => _getText(_target);
    }
}
