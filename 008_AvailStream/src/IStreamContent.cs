/*
 * Adds a content Guid, an Avaid string and a list of key-value parameters to a stream directory.
 */
using System;
using System.Collections.Generic;
using Avail.Stream;

namespace Avail.Stream
{
    public interface IStreamContent : IStreamDirectory
    {
        Guid ContentId { get; }

        string Avaid { get; }

        List<KeyValuePair<string, string>> Parameters { get; }
    }
}
