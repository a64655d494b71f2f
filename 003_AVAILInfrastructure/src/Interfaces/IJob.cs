/*
 * Unit of work identified by job and account ids and carrying a context; ProcessJob runs it
 * asynchronously.
 */
namespace AVAIL.Infrastructure.Interfaces
{
    using System;
    using System.Threading.Tasks;

    public interface IJob
    {
        Guid JobId { get; set; }
        Guid AccountId { get; set; }
        IJobContext JobContext { get; set; }

        Task ProcessJob();
    }
}
