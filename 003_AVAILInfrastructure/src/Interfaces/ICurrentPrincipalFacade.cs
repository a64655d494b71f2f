namespace AVAIL.Infrastructure.Interfaces
{
    using System.Security.Principal;

    /// <summary>
    /// A replacement for the static HttpContext.Current.User or Thread.CurrentPrincipal depending
    /// on the context.
    /// </summary>
    public interface ICurrentPrincipalFacade
    {
        /// <summary>
        /// Gets or sets the principal.
        /// </summary>
        /// <value>
        /// The principal.
        /// </value>
        IPrincipal Principal { get; set; }


        /// <summary>
        /// Gets the custom identity.
        /// </summary>
        /// <value>
        /// The custom identity.
        /// </value>
        IIdentity CustomIdentity { get; }
    }
}
