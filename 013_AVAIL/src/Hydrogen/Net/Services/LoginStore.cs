using System;
using System.IO;
using Hydrogen.Net.Core.Models;
using Newtonsoft.Json;

namespace Hydrogen.Net.Services
{
    /// <summary>
    /// Keeps the login between runs in one file: the user id and refresh token.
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

            return JsonConvert.DeserializeObject<RefreshLoginDTO>(File.ReadAllText(_path));
        }

        public void Save(Guid availUserId, string refreshToken)
        {
            var login = new RefreshLoginDTO { AvailUserId = availUserId, RefreshToken = refreshToken };

            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            File.WriteAllText(_path, JsonConvert.SerializeObject(login));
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
