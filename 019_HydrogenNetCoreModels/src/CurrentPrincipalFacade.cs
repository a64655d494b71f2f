/*
 * Keeps one process-wide principal. The private constructor and the lazily created Instance give a
 * single shared object. SetIdentity stores the credentials as the custom identity and wraps their
 * claims identity in a ClaimsPrincipal. IPrincipal.Identity returns that principal's identity, or
 * null until a principal is set, and role checks throw NotSupportedException.
 */
using System;
using System.Security.Claims;
using System.Security.Principal;
using AVAIL.Infrastructure.Interfaces;

namespace Hydrogen.Net.Core.Models
{
  public class CurrentPrincipalFacade :  IPrincipal, ICurrentPrincipalFacade
  {
    private CurrentPrincipalFacade() // This is singleton using .net fx 4.0 - Reflected Sealed implementation
    {
    }

    public static CurrentPrincipalFacade Instance
    {
      get { return mInstance.Value; }
    }

    public IPrincipal Principal
    {
      get;
      set;
    }

    #region IPrincipal Implementation

    IIdentity IPrincipal.Identity
    {
      get
      {
        if (Principal != null)
          return Principal.Identity;

        return null;
      }
    }

    IIdentity ICurrentPrincipalFacade.CustomIdentity
    {
      get
      {
        return mIdentity;
      }
    }

    bool IPrincipal.IsInRole(string role)
    {
      throw new NotSupportedException();
    }
    #endregion

    public void SetIdentity(ILocalCredentials localCredentials)
    {
      mIdentity = localCredentials;
      // Principal can also be assigned directly, which leaves the custom identity as it was.
      this.Principal = new ClaimsPrincipal(localCredentials.ClaimsIdentity);
    }

    private static readonly Lazy<CurrentPrincipalFacade> mInstance = new Lazy<CurrentPrincipalFacade>(() => new CurrentPrincipalFacade()); // For .net fx 4.0 - Initialize-on-first-use implementation - THREADSAFE without lock
    IIdentity mIdentity;
  }
}
