/*
 * Carries the outcome of a synchronization step: a success flag and a message, both set only by
 * the constructor.
 */
namespace Hydrogen.Net.Core.Models
{
    public class SynchronizationResult
    {
        #region Constructor

        public SynchronizationResult(bool success, string message)
        {
            this.Success = success;
            this.Message = message;
        }

        #endregion

        #region Properties

        public bool Success { get; private set; }

        public string Message { get; private set; }


        #endregion
    }
}
