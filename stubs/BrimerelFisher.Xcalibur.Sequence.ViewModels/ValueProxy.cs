// Stand-in for the cell value access of the sequence grid editor (not available here); see README.md.
using System;

namespace BrimerelFisher.Xcalibur.Sequence.ViewModels
{
    /// <summary>
    /// Reads and writes the value of a cell editor without knowing its type.
    /// </summary>
    public interface IValueProxy
    {
        object Value { get; set; }

        /// <summary>
        /// The value as the cell shows it.
        /// </summary>
        string Text { get; }
    }

    /// <summary>
    /// An <see cref="IValueProxy"/> over a target, with the functions that read, write and format its value.
    /// </summary>
    public class ValueProxy<TTarget, TValue> : IValueProxy
    {
        private readonly TTarget _target;
        private readonly Action<TTarget, TValue> _setter;
        private readonly Func<TTarget, TValue> _getter;
        private readonly Func<TTarget, string> _formatter;

        /// <summary>
        /// Creates the proxy.
        /// </summary>
        public ValueProxy(TTarget target, Action<TTarget, TValue> setter, Func<TTarget, TValue> getter, Func<TTarget, string> formatter)
        {
            _target = target;
            _setter = setter;
            _getter = getter;
            _formatter = formatter;
        }

        /// <inheritdoc />
        public object Value
        {
            get => _getter(_target);
            set => _setter(_target, (TValue)value);
        }

        /// <inheritdoc />
        public string Text => _formatter(_target);
    }
}
