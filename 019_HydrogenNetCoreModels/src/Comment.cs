using System;
using AVAIL.Infrastructure.Interfaces;
using Newtonsoft.Json;

namespace Hydrogen.Net.Core.Models
{
  /// <summary>
  /// A comment on content, with the author and a flag for system generated text.
  /// </summary>
  public class Comment : DomainModel<Guid>, IComment
  {
    #region Methods

    /// <summary>
    /// Not serialized, which avoids writing the whole content object with each comment.
    /// </summary>
    [JsonIgnore]
    public virtual IContent Content { get; set; }

    public virtual Guid AvailUserId
    {
      get;
      set;
    }

    public virtual String Email
    {
      get;
      set;
    }

    /// <summary>
    /// This can be used to determine of this comment is an auto generated comment.
    /// This would be useful in the case of being able to discern the difference between auto generated
    /// comments such as 'Account xyz added an item to their library' vs.
    /// 'A comment written by the user'. Some clients would wish to be able to tell the difference :)
    /// </summary>
    public virtual bool IsSystem
    {
      get;
      set;
    }

    public virtual String Text
    {
      get;
      set;
    }

    #endregion

    //-------------------------------------------------------------------
    public Comment()
      : this(null)
    {
    }

    //---------------------------
    public Comment(IComment comment)
      : base((DomainModel<Guid>)comment)
    {
      // A null source leaves every property at its default. Email is not copied, even when a
      // source is given.
      if (comment != null)
      {
        Content = comment.Content;
        AvailUserId = comment.AvailUserId;
        IsSystem = comment.IsSystem;
        Text = comment.Text;
        DateCreated = comment.DateCreated;
        DateModified = comment.DateModified;
      }
    }
  }
}
