// Stand-in for the value proxy of the framework (not available here); see README.md.
using System;

namespace BrimerelFisher.Xcalibur.Framework.UI.Utilities
{
    /// <summary>
    /// Reads and writes a value held somewhere else (e.g. by a grid cell editor), so a command can
    /// fill in a value without knowing the editor.
    /// </summary>
    public interface IValueProxy
    {
        /// <summary>
        /// The value.
        /// </summary>
        object Value { get; set; }

        /// <summary>
        /// The value as text.
        /// </summary>
        string Text { get; }
    }

    /// <summary>
    /// A value held by a <typeparamref name="TOwner"/>, read and written through the given functions.
    /// </summary>
    public class ValueProxy<TOwner, TValue> : IValueProxy
    {
        private readonly TOwner _owner;
        private readonly Action<TOwner, TValue> _setter;
        private readonly Func<TOwner, TValue> _getter;
        private readonly Func<TOwner, string> _toText;

        /// <summary>
        /// A proxy for the value of <paramref name="owner"/>.
        /// </summary>
        public ValueProxy(TOwner owner, Action<TOwner, TValue> setter, Func<TOwner, TValue> getter, Func<TOwner, string> toText)
        {
            _owner = owner;
            _setter = setter ?? throw new ArgumentNullException(nameof(setter));
            _getter = getter ?? throw new ArgumentNullException(nameof(getter));
            _toText = toText ?? throw new ArgumentNullException(nameof(toText));
        }

        /// <summary>
        /// The value, typed.
        /// </summary>
        public TValue Value
        {
            get => _getter(_owner);
            set => _setter(_owner, value);
        }

        /// <inheritdoc />
        public string Text => _toText(_owner);

        object IValueProxy.Value
        {
            get => Value;
            set => Value = (TValue)value;
        }
    }
}
