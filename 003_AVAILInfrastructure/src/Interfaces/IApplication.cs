/*
 * An application's id, name and version string, all settable.
 */
using System;

namespace AVAIL.Infrastructure.Interfaces
{
    public interface IApplication
    {
        string ApplicationVersion { get; set; }
        Guid Id { get; set; }
        string Name { get; set; }
    }
}
