/*
 * Holds the user, account and source fields common to analytics events and writes them into
 * numbered custom dimension slots of the underlying EventActivity. The constructor first fills
 * slots 0 to 19 with "-"; SetCustomDimensions then writes the four common fields, and derived
 * classes override it to call this version and add their own.
 */
using AVAIL.Infrastructure.Analytics.Enums;
using AVAIL.Infrastructure.Interfaces;
using AvailAnalytics.Activities;
using System;

namespace Hydrogen.Net.Core.Models.Analytics
{
    public abstract class EventActivityBase : EventActivity, IEventActivity
    {
        private string mUserID;
        private string mAccountID;
        private string mSourceApplication;
        private string mSourceMode;

        public virtual string UserID
        {
            get => mUserID;
            set => mUserID = value;
        }
        public virtual string AccountID
        {
            get => mAccountID;
            set => mAccountID = value;
        }
        public virtual string SourceApplication
        {
            get => mSourceApplication;
            set => mSourceApplication = value;
        }
        public virtual string SourceMode
        {
            get => mSourceMode;
            set => mSourceMode = value;
        }

        public EventActivityBase(string action, string category, string label = null, int? value = 1)
            : base(action, category, label, value, false)
        {
            // Every slot starts as "-", so any dimension not set later still carries a value.
            for (int i = 0; i < 20; i++)
            {
                base.SetCustomDimension(i, "-");
            }
        }

        public virtual void SetCustomDimensions()
        {
            SetCustomDimension(Dimension.UserID, UserID);
            SetCustomDimension(Dimension.AccountID, AccountID);
            SetCustomDimension(Dimension.SourceApplication, SourceApplication);
            SetCustomDimension(Dimension.SourceMode, SourceMode);
        }

        /// <summary>
        /// The enum member is cast to its int slot index; any exception from the base call is
        /// written to the console and swallowed, so one failed dimension does not stop the
        /// remaining writes.
        /// </summary>
        public virtual void SetCustomDimension(Dimension customDimension, string value)
        {
            try
            {
                base.SetCustomDimension((int)customDimension, value);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }

        private static bool ValidateEnum(Enum index)
        {
            return Enum.GetUnderlyingType(index.GetType()) == typeof(int) && Enum.IsDefined(index.GetType(), index);
        }
    }
}
