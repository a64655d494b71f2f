/*
 * Describes a flag definition, with construction of two built-in system flags, a copy constructor,
 * and equality against either a SystemFlag or another configuration. Comparing with a SystemFlag
 * builds a fresh configuration for that flag and checks only Key, Value, Color, RequiresComment
 * and IsGlobal, so Id and AccountId play no part. Comparing with another configuration also
 * requires equal Id and AccountId. GetHashCode leaves Id out and uses only fields that this
 * comparison checks, so configurations it calls equal hash alike.
 */
using AVAIL.Infrastructure.Interfaces;
using System;
using System.Collections.Generic;

namespace Hydrogen.Net.Core.Models
{
  public class FlagConfiguration : DomainModel<Guid>, IFlagConfiguration, IEquatable<SystemFlag>
  {
    /// <summary>
    /// System-related account id
    /// </summary>
    public virtual Guid AccountId
    {
      get;
      set;
    }

    public virtual string Key
    {
      get;
      set;
    }

    public virtual string Value
    {
      get;
      set;
    }

    public virtual bool RequiresComment
    {
      get;
      set;
    }

    [Obsolete("This is not used and will always return false.")]
    public virtual bool IsCounter
    {
      get
      {
        return false; //this must always false because Counters will not be implemented
      }
      set
      {
      }
    }

    public virtual string Color
    {
      get;
      set;
    }

    public virtual bool IsGlobal
    {
      get;
      set;
    }

    /// <summary>
    /// null cannot convert to the SystemFlag enum, so this resolves to the copy constructor, which
    /// passes null to the base and copies nothing.
    /// </summary>
    public FlagConfiguration() : this(null) { }

    /// <summary>
    /// Create a System Flag
    /// </summary>
    /// <param name="systemFlag"></param>
    public FlagConfiguration(SystemFlag systemFlag, Guid? accountId = null)
      : base(null)
    {
      // A missing account id becomes Guid.Empty, so new
      // FlagConfiguration(SystemFlag.NeedsAttention) has AccountId Guid.Empty.
      if(!accountId.HasValue)
      {
        accountId = Guid.Empty;
      }

      // A SystemFlag value other than these two cases leaves every property this constructor would
      // set untouched.
      switch (systemFlag)
      {
        case SystemFlag.NeedsAttention:

          // Each call generates a new Id, so two configurations built for the same flag differ in
          // Id yet still match through Equals(SystemFlag).
          Id = Guid.NewGuid();
          AccountId = accountId.Value; // Only an Avail-Admin(super) can modify this type of flag.
          Key = "Flag";
          Value = "Needs Attention";
          RequiresComment = true;
          Color = "#EB5757";
          IsGlobal = true;
          break;

        case SystemFlag.RequestAddToLibrary:

          Id = Guid.NewGuid();
          AccountId = accountId.Value; // Only an Avail-Admin(super) can modify this type of flag.
          Key = "Flag";
          Value = "Request Add To Library";
          RequiresComment = false;
          Color = "#56CCF2";
          IsGlobal = false;
          break;
      }
    }

    public FlagConfiguration(IFlagConfiguration flagConfig)
      : base((DomainModel<Guid>)flagConfig)
    {
      if (flagConfig != null)
      {
        this.AccountId = flagConfig.AccountId;
        this.Key = flagConfig.Key;
        this.Value = flagConfig.Value;
        this.RequiresComment = flagConfig.RequiresComment;
        this.Color = flagConfig.Color;
        this.IsGlobal = flagConfig.IsGlobal;
      }
    }

    public virtual bool Equals(SystemFlag systemFlag)
    {
      IFlagConfiguration otherFlag = new FlagConfiguration(systemFlag);

      if (this.Key == otherFlag.Key
          && this.Value == otherFlag.Value
          && this.Color == otherFlag.Color
          && this.RequiresComment == otherFlag.RequiresComment
          && this.IsGlobal == otherFlag.IsGlobal)
      {
        return true;
      }

      return false;
    }

    public virtual bool Equals(IFlagConfiguration other)
    {
      if (this.AccountId == other.AccountId
          && this.Id == other.Id
          && this.Key == other.Key
          && this.Value == other.Value
          && this.Color == other.Color
          && this.RequiresComment == other.RequiresComment
          && this.IsGlobal == other.IsGlobal)
      {
        return true;
      }

      return false;
    }

    public override bool Equals(Object obj)
    {
      if (obj == null)
        return false;

      // A boxed SystemFlag is tested first and uses the descriptive-field comparison, an
      // IFlagConfiguration uses the full comparison, and any other type gives false.
      if(obj is SystemFlag)
      {
        SystemFlag systemFlag = (SystemFlag)obj;

        return Equals(systemFlag);
      }
      else if(obj is IFlagConfiguration)
      {
        IFlagConfiguration flagConfig = obj as IFlagConfiguration;
        if (flagConfig == null)
          return false;

        return Equals(flagConfig);
      }

      return false;
    }

    public override int GetHashCode()
    {
      int hashCode = 1571954670;
      hashCode = hashCode * -1521134295 + EqualityComparer<Guid>.Default.GetHashCode(AccountId);
      hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Key);
      hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Value);
      hashCode = hashCode * -1521134295 + RequiresComment.GetHashCode();
      hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Color);
      hashCode = hashCode * -1521134295 + IsGlobal.GetHashCode();
      return hashCode;
    }
  }
}
