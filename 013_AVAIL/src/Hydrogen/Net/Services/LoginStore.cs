using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Hydrogen.Net.Core.Models;
using Newtonsoft.Json;

namespace Hydrogen.Net.Services
{
    /// <summary>
    /// Keeps the login between runs in one file: the user id and refresh token, encrypted for the
    /// current Windows user.
    /// </summary>
    internal class LoginStore
    {
        #region fields
        private readonly string _path;
        #endregion

        #region constructors
        public LoginStore(string path)
        {
            _path = path;
        }
        #endregion

        #region properties
        public bool Exists => File.Exists(_path);
        #endregion

        #region methods
        /// <summary>
        /// Null when no login is stored.
        /// </summary>
        public RefreshLoginDTO Load()
        {
            if (!Exists)
            {
                return null;
            }

            var data = ProtectedData.Unprotect(File.ReadAllBytes(_path), null, DataProtectionScope.CurrentUser);
            return JsonConvert.DeserializeObject<RefreshLoginDTO>(Encoding.UTF8.GetString(data));
        }

        public void Save(Guid availUserId, string refreshToken)
        {
            var login = new RefreshLoginDTO { AvailUserId = availUserId, RefreshToken = refreshToken };
            var data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(login));

            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            File.WriteAllBytes(_path, ProtectedData.Protect(data, null, DataProtectionScope.CurrentUser));
        }

        public void Delete()
        {
            if (Exists)
            {
                File.Delete(_path);
            }
        }
        #endregion
    }
}
