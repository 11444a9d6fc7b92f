/*
 * Defines a four-value enum choosing none, start, end or both.
 */
namespace Utils
{
    public enum BubbleSuffix
    {
        None,
        Start,
        End,
        /// <summary>
        /// Implicit value 3, numerically equal to Start | End.
        /// </summary>
        Both
    }
}
