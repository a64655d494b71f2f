namespace Hydrogen.Net.Core.Models
{
  /// <summary>
  /// Data Transfer Object for updating content hashes
  /// </summary>
  public class UpdateHashDTO
  {
    /// <remarks>
    /// Avail content path
    /// </remarks>
    public string Location { get; set; }

    /// <summary>
    /// The new hash value for the content at Location.
    /// </summary>
    public string Hash { get; set; }
  }
}
