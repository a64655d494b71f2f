/*
 * Tracks per-user sessions stored in the data-sync database with a sliding timeout. BuildSession
 * creates or refreshes a user's session row. IsSessionActive checks that row, refreshing it if it
 * is still within the timeout or deleting it if it has expired. A single instance, created in the
 * static constructor, reads the timeout from configuration once.
 */
namespace Avail.Sync.Session
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Linq;

    public class SessionManager
    {
        static readonly SessionManager _instance;
        const long MIN_TIMEOUT = 60;

        static SessionManager()
        {
            _instance = new SessionManager();
        }

        SessionManager()
        {
            // SessionTimeout is read in minutes; if it is missing or not a whole number, the
            // 60-minute MIN_TIMEOUT applies, while any value that parses, even one below 60, is
            // used as it is.
            if (!long.TryParse(ConfigurationManager.AppSettings["SessionTimeout"],
                                      out this._sessionTimeoutMins))
            {
                this._sessionTimeoutMins = MIN_TIMEOUT;
            }
        }

        long _sessionTimeoutMins;

        public static SessionManager Instance
        {
            get
            {
                return _instance;
            }
        }

        public bool IsSessionActive(string userID)
        {
            bool isActive = true;

            using (var dbContext = new DataStore.DataSyncContext())
            {
                DataStore.Session sessionObj = (from sess in dbContext.Sessions
                                                where sess.UserID == userID
                                                select sess).FirstOrDefault();
                if (sessionObj != null)
                {
                    // Expiry is strict: with a 60-minute timeout, a session last touched 59.9
                    // minutes ago is refreshed to now, and one touched exactly 60 minutes ago is
                    // removed. Both sides are UTC, which matches what BuildSession stores.
                    if (DateTime.UtcNow.Subtract(sessionObj.LastTouch).TotalMinutes < this._sessionTimeoutMins)
                        sessionObj.LastTouch = DateTime.UtcNow;
                    else
                    {
                        isActive = false;
                        dbContext.Sessions.Remove(sessionObj);
                    }
                }
                else
                    isActive = false;
                // The save runs on every path and persists either the refreshed LastTouch or the
                // removal.
                dbContext.SaveChanges();
            }
            return isActive;
        }

        public void BuildSession(string userID)
        {
            using (var dbContext = new DataStore.DataSyncContext())
            {
                DataStore.Session sessionObj = (from sess in dbContext.Sessions
                                                where sess.UserID == userID
                                                select sess).FirstOrDefault();
                // Only the first session row for the user is refreshed; a new row gets a fresh
                // Guid as its ID.
                if (sessionObj != null)
                    sessionObj.LastTouch = DateTime.UtcNow;
                else
                {
                    sessionObj = new DataStore.Session();
                    sessionObj.LastTouch = DateTime.UtcNow;
                    sessionObj.UserID = userID;
                    sessionObj.ID = Guid.NewGuid();

                    dbContext.Sessions.Add(sessionObj);
                }
                dbContext.SaveChanges();
            }
        }
    }
}
