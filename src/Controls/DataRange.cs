namespace BrimerelFisher.Xcalibur.HomePage.Controls
{
    /// <summary>
    /// One range of a range text such as "10-20,30-40": its low and high ends.
    /// </summary>
    /// <typeparam name="T">int or double</typeparam>
    internal class DataRange<T>
    {
        public T MinValue { get; set; }

        public T MaxValue { get; set; }
    }
}
