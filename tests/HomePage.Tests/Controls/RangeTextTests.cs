using System;
using System.Globalization;
using System.Linq;
using BrimerelFisher.Xcalibur.HomePage.Controls;
using Xunit;

namespace HomePage.Tests.Controls
{
    /// <summary>
    /// The range text box's rules: "a-b,c-d" parsed into ranges, and each key checked against the
    /// text it would make.
    /// </summary>
    public class RangeTextTests
    {
        [Fact]
        public void RangeTextIsParsedIntoOrderedRanges()
        {
            var ranges = new DataRangeController<double>("100.5-200,300").DataRanges();
            Assert.Equal(new[] { (100.5, 200.0), (300.0, 300.0) }, ranges.Select(r => (r.MinValue, r.MaxValue)).ToArray());

            // A dash after a digit separates; any other dash is a sign.
            var negative = new DataRangeController<double>("-5--3").DataRanges().Single();
            Assert.Equal((-5.0, -3.0), (negative.MinValue, negative.MaxValue));

            // A star stands for the limit on its side, and is written back for it.
            var starred = new DataRangeController<int>("*-50", 1, 99);
            Assert.Equal((1, 50), (starred.DataRanges().Single().MinValue, starred.DataRanges().Single().MaxValue));
            Assert.Equal("*-50", starred.ToString());
            starred.Add(new DataRange<int> { MinValue = 60, MaxValue = 99 });
            Assert.Equal("*-50,60-*", starred.ToString());
            var copy = (DataRangeController<int>)starred.Clone();
            copy.Add(new DataRange<int> { MinValue = 1, MaxValue = 1 });
            Assert.Equal(2, starred.DataRanges().Length);

            // Without limits a star leaves the range open.
            var open = new DataRangeController<double>("5-*");
            Assert.Equal((5.0, double.MaxValue), (open.DataRanges().Single().MinValue, open.DataRanges().Single().MaxValue));
            Assert.Equal("5-*", open.ToString());

            var empty = new DataRangeController<double>(string.Empty);
            Assert.Empty(empty.DataRanges());
            empty.Add(new DataRange<double> { MinValue = 1, MaxValue = 2 });
            Assert.Equal("1-2", empty.ToString());
            Assert.Throws<ArgumentOutOfRangeException>(() => new DataRangeController<double>("20-10"));
            Assert.Throws<ArgumentOutOfRangeException>(() => starred.Add(new DataRange<int> { MinValue = 5, MaxValue = 4 }));
            Assert.Throws<InvalidCastException>(() => new DataRangeController<double>("1-a"));
            Assert.Throws<InvalidCastException>(() => new DataRangeController<int>("1.5"));

            // Numbers are read in the current culture only.
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(1.5, new DataRangeController<double>("1,5").DataRanges().Single().MinValue);
                Assert.Throws<InvalidCastException>(() => new DataRangeController<double>("1.5"));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void KeysAreCheckedAgainstTheRangeTextTheyMake()
        {
            // Key, text with the key in place, caret position; positive bounds, two decimals.
            Assert.True(DoubleKey('-', "10-", 2));
            Assert.True(DoubleKey('5', "10-20.5", 6));
            Assert.True(DoubleKey('*', "10-*", 3));
            Assert.False(DoubleKey('5', "10-20.555", 8));
            Assert.False(DoubleKey('-', "-", 0));
            Assert.False(DoubleKey('x', "1x", 1));
            Assert.True(DoubleKey('\b', "anything", 0));

            // A list separator opens a further range only while more are allowed.
            Assert.True(Validator.ValidateKeyForDoubleRange(',', "1-2,", 0, 100, int.MaxValue, 2, 3, true, "F2"));
            Assert.False(Validator.ValidateKeyForDoubleRange(',', "1-2,", 0, 100, int.MaxValue, 1, 3, true, "F2"));

            // Negative bounds allow a sign; integers take no decimals.
            Assert.True(Validator.ValidateKeyForDoubleRange('-', "-5--", -10, 10, int.MaxValue, 1, 3, true, "F2"));
            Assert.True(Validator.ValidateKeyForIntegerRange('5', "1-5", 0, 10, int.MaxValue, 1, 2));
            Assert.False(Validator.ValidateKeyForIntegerRange('.', "1.", 0, 10, int.MaxValue, 1, 1));
            Assert.False(Validator.ValidateKeyForIntegerRange('5', "12345", 0, 100000, 4, 1, 5));
            Assert.False(Validator.ValidateKeyForInteger('-', "-1", 0, 10));
            Assert.True(Validator.ValidateKeyForInteger('-', "-1", -10, 10));

            // A negative range that ends at zero still takes a minus sign and digits.
            Assert.True(Validator.ValidateKeyForInteger('5', "-5", -10, 0));
            Assert.True(Validator.ValidateKeyForIntegerRange('5', "-5", -10, 0, int.MaxValue, 1, 2));
            Assert.True(Validator.ValidateKeyForDoubleRange('5', "-5", -10, 0, int.MaxValue, 1, 2, true, "F2"));
        }

        private static bool DoubleKey(char key, string text, int selectionStart)
        {
            return Validator.ValidateKeyForDoubleRange(key, text, 0, 1000, int.MaxValue, 1, selectionStart, true, "F2");
        }
    }
}
