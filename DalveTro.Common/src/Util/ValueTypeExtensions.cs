using System;

namespace DalveTro.Common.Util
{
    /// <summary>
    /// Extension methods for the built-in C# value types.
    /// </summary>
    public static class ValueTypeExtensions
    {
        /// <summary>
        /// Determines if a double is neither an infinite value nor NaN.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static bool IsValid(this double value)
        {
            // True only for finite values: 1.5 passes, while 1.0/0 (infinity) and 0.0/0 (NaN)
            // fail.
            return !double.IsInfinity(value) && !double.IsNaN(value);
        }

        /// <summary>
        /// The shared random instance - note that this is a weak reference for performance reasons.
        /// </summary>
        private static readonly WeakReference _random = new WeakReference(null);

        /// <summary>
        /// Gets a <see cref="Random" /> instance to be used for generating random numbers. This
        /// is a <see cref="WeakReference" /> for performance reasons - typically an application-global
        /// instance is created which then acts as this instance's strong reference holder.
        /// </summary>
        /// <value>The shared random instance.</value>
        public static Random Rnd
        {
            get
            {
                // Target is null before first use and again after the instance is collected.
                var random = (Random)_random.Target;

                if (random == null)
                {
                    // A replacement gets a fresh time-based seed, so it does not continue the
                    // collected sequence.
                    _random.Target = random = new Random();
                }

                // The returned reference keeps the instance alive while the caller holds it.
                return random;
            }
        }    
    }
}
