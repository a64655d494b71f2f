/*
 * Wraps a StreamServer for display, copying its DisplayName, warning state and last check time
 * into bindable properties while keeping the original model for conversion back.
 */
using Avail.Stream;
using Avail.UI.Helpers;
using System;

namespace Avail.UI.ViewModels
{
  public class StreamServerViewModel : ViewModelBase
  {
    #region Fields/Properties

    public string _name;
    public bool _hasWarning;
    public string _warningMessage;
    public DateTime _lastSDCheck;

    public string Name
    {
      get => _name;
      set => Set(ref _name, value);
    }

    public bool HasWarning
    {
      get => _hasWarning;
      set => Set(ref _hasWarning, value);
    }

    public string WarningMessage
    {
      get => _warningMessage;
      set => Set(ref _warningMessage, value);
    }

    public DateTime LastSDCheck
    {
      get => _lastSDCheck;
      set => Set(ref _lastSDCheck, value);
    }

    private readonly StreamServer _streamServer;
    public StreamServer StreamServer => _streamServer;

    #endregion Fields/Properties


    #region Constructors

    /// <summary>
    /// Fields are set directly, so construction raises no change notifications, and later edits to
    /// these properties are not written into the wrapped model.
    /// </summary>
    public StreamServerViewModel(StreamServer other)
    {
      _hasWarning = other.HasWarning;
      _name = other.DisplayName;
      _warningMessage = other.WarningMessage;
      _lastSDCheck = other.LastSDCheck;
      _streamServer = other;
    }
    #endregion Constructors

    public static implicit operator StreamServerViewModel(StreamServer other)
    {
      return new StreamServerViewModel(other);
    }

    /// <summary>
    /// Returns the originally wrapped instance unchanged; a null view model throws
    /// NullReferenceException.
    /// </summary>
    public static implicit operator StreamServer(StreamServerViewModel other)
    {
      return other._streamServer;
    }
  }

}
