namespace Hydrogen.Net.Core.Models
{
  /// <summary>
  /// I am a data transfer object used for submitting Active Directory Credentials.
  /// </summary>
  public class ActiveDirectoryLoginDTO
  {

    /// <summary>
    /// I am the method that is submitted from an Azure/Okta login window.
    /// </summary>
    public string AccessToken;

    /// <summary>
    /// I am the authorization string required by AD for authentication.
    /// </summary>
    public string Authority;

    /// <summary>
    /// I define wheather the token given is SAML or AUTH.
    /// </summary>
    public bool UseSaml;
  }
}
