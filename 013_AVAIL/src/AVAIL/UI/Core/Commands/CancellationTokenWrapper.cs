using System;
using System.Threading;

namespace AVAIL.UI.Core.Commands
{
    /// <summary>
    /// One cancellable run: a token source with an id, so a run can be found and cancelled later.
    /// </summary>
    public class CancellationTokenWrapper
    {
        private readonly CancellationTokenSource _source = new CancellationTokenSource();

        public Guid GUID { get; } = Guid.NewGuid();

        public CancellationToken Token => _source.Token;

        public void Cancel()
        {
            _source.Cancel();
        }
    }
}
