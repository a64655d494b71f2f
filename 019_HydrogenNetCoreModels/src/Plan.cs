/*
 * Describes an account plan: status, type, organization, renewal, seats, storage locations and
 * feature flags. It can be copied from another IPlan.
 */
using AVAIL.Infrastructure.Interfaces;
using System;
using System.Collections.Generic;

namespace Hydrogen.Net.Core.Models
{
    public class Plan : DomainModel<Guid>, IPlan
    {
		/// <summary>
		/// Leaves Flags null; only the copy constructor creates the list.
		/// </summary>
		public Plan()
		{

        }

		/// <summary>
		/// The cast throws InvalidCastException unless the source plan derives from
		/// DomainModel&lt;Guid&gt;. The base constructor gets the shared domain fields.
		/// </summary>
		public Plan(IPlan plan) : base((DomainModel<Guid>)plan)
        {
            Status = plan.Status;
            InstanceId = plan.InstanceId;
            Type = plan.Type;
            OrganizationName = plan.OrganizationName;
            RenewalDate = plan.RenewalDate;
            SeatCount = plan.SeatCount;
            AnalyticsId = plan.AnalyticsId;
            DownloadLocation = plan.DownloadLocation;
            ThumbnailLocation = plan.ThumbnailLocation;
			// Flags starts as a new empty list; none of the source plan's flags are copied.
			Flags = new List<IFlagConfiguration>();
            IsTeam = plan.IsTeam;
		}

        /// <summary>
        /// Overridden only to forward to the base Id.
        /// </summary>
        public override Guid Id {
            get { return base.Id; }
            set { base.Id = value; }
        }

        public virtual string Status { get; set; }

        public virtual Guid? InstanceId { get; set; }

        public virtual string Type { get; set; }

        public virtual string OrganizationName { get; set; }

        public virtual DateTime RenewalDate { get; set; }

        public virtual int SeatCount { get; set; }

        public virtual string AnalyticsId { get; set; }

        public virtual string DownloadLocation { get; set; }

        public virtual string ThumbnailLocation { get; set; }

        public virtual IList<IFlagConfiguration> Flags { get; set; }

        public virtual bool IsTeam { get; set; }
    }
}
