/*
 * Carries a login request: a user id, an instance id and the credentials.
 */
using System;

namespace Hydrogen.Net.Core.Models
{
    public class LoginDTO
    {
        private Guid mAvailUserId;
        private Guid mInstanceId;
        /// <summary>
        /// Plain backing fields; the properties add no checks.
        /// </summary>
        private Credentials mCredentails;

        public Guid AvailUserId
        {
            get { return mAvailUserId; }
            set { mAvailUserId = value; }
        }

        public Guid InstanceId
        {
            get { return mInstanceId; }
            set { mInstanceId = value; }
        }

        public Credentials Credentials
        {
            get { return mCredentails; }
            set { mCredentails = value; }
        }
    }
}
