/*
 * Flags enum of cached content kinds; Image and Thumbnail can be combined, and None is zero.
 */
using System;
using DalveTro.Common.Azure;

namespace DalveTro.Common.Types
{
    public class Cache
    {
        [Flags]
        public enum ContentType
        {
            None = 0,
            Image = 1,
            Thumbnail = 2,
        }
    }
}
