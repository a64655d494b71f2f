/*
 * Lists application kinds as a serializable enum, with UNKNOWN for any kind not listed.
 */
using System;

namespace Hydrogen.Net.Services
{
    /// <summary>
    /// The Enum Application.
    /// </summary>
    [Serializable]
    public enum Application
    {
        REVIT,
        SKETCHUP,
        MAX,
        AUTOCAD,
        RHINO,
        MICROSTATION,
        UNKNOWN,
    }
}
