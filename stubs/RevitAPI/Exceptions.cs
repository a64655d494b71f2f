// Plain stand-in for the CAD host's API (namespace Autodesk.Revit.Exceptions): only the exceptions the
// project's code catches or the stand-in throws.
using System;

namespace Autodesk.Revit.Exceptions
{
    public class ArgumentException : Exception
    {
        public ArgumentException(string message) : base(message) { }
    }

    public class InvalidOperationException : Exception
    {
        public InvalidOperationException(string message) : base(message) { }
    }

    /// <summary>Thrown when the user cancels an interactive operation (e.g. placement with Esc).</summary>
    public class OperationCanceledException : Exception { }
}
