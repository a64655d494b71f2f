using AVAIL.Infrastructure.Interfaces;

namespace Hydrogen.Net.Core.Models
{
  /// <summary>
  /// This class represents a Flag assigned to an Content.
  /// </summary>
  public class Flag : IFlag
  {
    #region Properties

    /// <summary>
    /// A flag on content: the parameter that holds it and optional system and user comments.
    /// </summary>
    public IParameter Parameter
    {
      get;
      set;
    }

    public IComment SystemComment
    {
      get;
      set;
    }

    public IComment UserComment
    {
      get;
      set;
    }

    #endregion

    #region Constructors

    /// <summary>
    /// This constructor can be used in deserialization scenarios, such as
    /// NHibernate loading this object or WCF Data Services Response deserialize
    /// </summary>
    public Flag(IComment systemComment, IComment userComment, IParameter parameter)
    {
      this.SystemComment = systemComment;
      this.UserComment = userComment;
      this.Parameter = parameter;
    }

    /// <summary>
    /// All parts start null.
    /// </summary>
    public Flag() : this(null, null, null) { }

    /// <summary>
    /// Copy Constructor
    /// </summary>
    public Flag(FlagDTO flag) : this(flag.SystemComment, flag.UserComment, flag.Parameter)
    {

    }


    #endregion
  }

  /// <summary>
  /// Serializable form of a flag using concrete types in place of interfaces.
  /// </summary>
  public class FlagDTO
  {
    public Parameter Parameter
    {
      get;
      set;
    }

    public Comment SystemComment
    {
      get;
      set;
    }

    public Comment UserComment
    {
      get;
      set;
    }
  }
}
