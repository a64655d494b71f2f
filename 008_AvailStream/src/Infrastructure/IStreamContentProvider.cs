/*
 * Per-user save, delete and lookup of stream content; TryGet reports success and passes the match
 * out.
 */
using System;

namespace Avail.Stream.Infrastructure
{
    public interface IStreamContentProvider
    {
        void Save(Guid availUserId, IStreamContent streamContent);

        void Delete(Guid avaiUserId, IStreamContent streamContent);

        bool TryGet(Guid availUserid,
            IStreamContent streamContent,
            out IStreamContent retContent);
    }
}
