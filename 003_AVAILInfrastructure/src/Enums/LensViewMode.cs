/*
 * Lens view sizes as single-bit flags, so modes can be combined.
 */
using System;

namespace AVAIL.Infrastructure.Enums
{
    [Flags]
    public enum LensViewMode
    {
        Panel = 1,
        Half = 2,
        FullScreen = 4
    }
}
