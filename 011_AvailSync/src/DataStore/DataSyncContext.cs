/*
 * Entity Framework context that exposes the four sync tables as sets; both constructors run Init,
 * so either way of connecting gets the same change-tracking setup.
 */
using System.Data.Entity;

namespace Avail.Sync.DataStore
{
    public class DataSyncContext : DbContext
    {
        public DataSyncContext() : base()
        {
            Init();
        }

        public DataSyncContext(string connectionString) : base(connectionString)
        {
            Init();
        }
        
        /// <summary>
        /// Turns on automatic change detection, so edits to tracked entities are picked up at
        /// SaveChanges.
        /// </summary>
        private void Init()
        {
            this.Configuration.AutoDetectChangesEnabled = true;
        }

        public DbSet<RegisteredApplication> RegisteredApplications { get; set; }
        public DbSet<DcsJob> DcsJobs { get; set; }
        public DbSet<Segment> Segments { get; set; }
        public DbSet<Session> Sessions { get; set; }
    }
}
