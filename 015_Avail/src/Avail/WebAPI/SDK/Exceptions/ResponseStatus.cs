namespace Avail.WebAPI.SDK.Exceptions
{

    /*
     * The status code of the response messages of the
     * webservice.
     */
    public enum ResponseStatus
    {
        /// <summary>
        /// First member, so it is the value an unset ResponseStatus holds.
        /// </summary>
        None,
        Completed,
        Error,
        TimedOut,
        Aborted
    }
}
