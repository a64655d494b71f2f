/*
 * Wraps a StreamDefinition model for editing in the UI. The copy constructor copies scalar values
 * straight into backing fields and builds view-model collections for directories, parameters and
 * inclusion and exclusion filter groups. The implicit conversion back writes the edited values
 * onto the wrapped StreamDefinition, or onto a new one when none is wrapped, after emptying its
 * collections. Implicit operators in both directions let either type be used where the other is
 * expected, and the add and remove methods keep filter groups split into two collections by
 * FilterType.
 */
using Avail.Stream;
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Interfaces;
using Hydrogen.Net.Core;
using Hydrogen.Net.Core.Models;
using Hydrogen.Net.Services;
using System;
using System.Linq;

namespace Avail.UI.ViewModels
{
  public class StreamDefinitionViewModel : ViewModelBase
  {
    #region Fields/Properties

    private string _email;
    private string _description;
    private ChannelViewModel _targetChannel;
    private StreamServerViewModel _streamServer;
    private DateTime _startTime;
    private string _name;
    private bool _includeDirectoryTags;

    /// <summary>
    /// Set only by the copy constructor, so it is null for instances made with the parameterless
    /// constructor, and converting such an instance back creates a fresh StreamDefinition.
    /// </summary>
    public StreamDefinition StreamDefinition { get; }

    public bool IncludeDirectoryTags
    {
      get => _includeDirectoryTags;
      set => this.Set(ref _includeDirectoryTags, value, nameof(IncludeDirectoryTags));
    }

    public string Name
    {
      get => _name;
      set => this.Set(ref _name, value, nameof(Name));
    }

    public DateTime StartTime
    {
      get => _startTime;
      set => this.Set(ref _startTime, value, nameof(StartTime));
    }   

    public StreamServerViewModel StreamServer
    {
      get => _streamServer;
      set => this.Set(ref _streamServer, value, nameof(StreamServer));
    }

    public ChannelViewModel TargetChannel
    {
      get => _targetChannel;
      set => this.Set(ref _targetChannel, value, nameof(TargetChannel));
    }

    /// <summary>
    /// The setter is private, so the value only ever comes from the wrapped model's author in the
    /// copy constructor.
    /// </summary>
    public string Email
    {
      get => _email;
      private set => this.Set(ref _email, value, nameof(Email));
    }

    public string Description
    {
      get => _description;
      set => this.Set(ref _description, value, nameof(Description));
    }

    public bool? IsPaused { get; set; }
   
    public AsyncObservableCollection<ContentFilterGroupViewModel> InclusionFilterGroups { get; set; } = new AsyncObservableCollection<ContentFilterGroupViewModel>();
    public AsyncObservableCollection<ContentFilterGroupViewModel> ExclusionFilterGroups { get; set; } = new AsyncObservableCollection<ContentFilterGroupViewModel>();
    public AsyncObservableCollection<StreamDirectoryViewModel> Directories { get; set; } = new AsyncObservableCollection<StreamDirectoryViewModel>();
    public AsyncObservableCollection<ParameterViewModel> Parameters { get; set; } = new AsyncObservableCollection<ParameterViewModel>();

    #endregion Fields/Properties

    /// <summary>
    /// Defaults IncludeDirectoryTags to true; the copy constructor runs this first and then
    /// overwrites it with the model's value.
    /// </summary>
    public StreamDefinitionViewModel()
    {
      IncludeDirectoryTags = true;
    }

    /// <summary>
    /// Assigns backing fields directly, so no per-property change notifications fire during
    /// construction. A null Description becomes an empty string, and other.Author is dereferenced,
    /// so a model without an Author throws NullReferenceException.
    /// </summary>
    public StreamDefinitionViewModel(StreamDefinition other) : this()
    {
      _description = other.Description ?? string.Empty;
      _email = other.Author.Email;
      _includeDirectoryTags = other.IncludeDirectoryTags;
      _name = other.Name;
      _startTime = other.StartTime;
      _streamServer = other.StreamServer;
      _targetChannel = new ChannelViewModel(other.TargetChannel);
      IsPaused = other.IsPaused;
      StreamDefinition = other;
      // Add collections 
      AddDirectories(other.Directories);
      AddParameters(other);
      AddExclusionFilterGroups(other.ExclusionFilterGroups);
      AddInclusionFilterGroups(other.InclusionFilterGroups);
    }

    public void RemoveFilterGroup(ContentFilterGroupViewModel groupToRemove)
    {
      var filterGroups = groupToRemove.Type == FilterType.Exclude ? ExclusionFilterGroups : InclusionFilterGroups;
      // When the first of several groups goes, the second becomes first and must not keep an
      // association to a predecessor. Example: removing A from [A, B, C] sets B's
      // PreviousGroupAssociation to None and leaves [B, C]; removing B instead leaves A and C
      // untouched.
      if (filterGroups.Count > 1 && filterGroups.FirstOrDefault() == groupToRemove)
      {
        // If we are deleting the first filter group, we need to be sure 
        // the next groups previous association is cleared
        filterGroups[1].PreviousGroupAssociation = FilterAssociation.None;
        filterGroups.Remove(groupToRemove);
        return;
      }
      filterGroups.Remove(groupToRemove);
    }

    public void AddExclusionFilterGroup(FilterAssociation association)
    {
      ExclusionFilterGroups.Add(new ContentFilterGroupViewModel(association, FilterType.Exclude));
      NotifyChanges();
    }

    public void AddInclusionFilterGroup(FilterAssociation association)
    {
      InclusionFilterGroups.Add(new ContentFilterGroupViewModel(association, FilterType.Include));
      NotifyChanges();
    }

    /// <summary>
    /// Resets the editable scalars through their fields without raising notifications; Email,
    /// IncludeDirectoryTags, IsPaused and all collections keep their values.
    /// </summary>
    public void ClearProperties()
    {
      _description = null;
      _targetChannel = null;
      _streamServer = null;
      _startTime = DateTime.MinValue;
      _name = null;
    }

    public static implicit operator StreamDefinitionViewModel(StreamDefinition other)
    {
      return new StreamDefinitionViewModel(other);
    }

    /// <summary>
    /// Mutates and returns the wrapped StreamDefinition when there is one, so the result is the
    /// same instance the view model was built from. Directories gets a new set, while the other
    /// three collections are cleared in place before being refilled from the view model.
    /// </summary>
    public static implicit operator StreamDefinition(StreamDefinitionViewModel other)
    {
      var streamDef = other.StreamDefinition ?? new StreamDefinition();
      streamDef.Directories = new System.Collections.Generic.HashSet<StreamDefinitionDirectory>();
      streamDef.ExclusionFilterGroups.Clear();
      streamDef.InclusionFilterGroups.Clear();
      streamDef.Parameters.Clear();

      streamDef.Description = other.Description;
      streamDef.IncludeDirectoryTags = other.IncludeDirectoryTags;
      streamDef.Name = other.Name;
      streamDef.StartTime = other.StartTime;
      streamDef.StreamServer = other.StreamServer;
      // A new Channel is built only when both the channel view model and its Channel exist;
      // otherwise the model's target channel is set to null.
      streamDef.TargetChannel = other.TargetChannel != null && other.TargetChannel.Channel != null ? new Hydrogen.Net.Core.Models.Channel(other.TargetChannel.Channel) : null;
      streamDef.IsPaused = other.IsPaused;
      // Add collections 
      foreach (var dir in other.Directories)
      {
        // Skips a directory whose path equals one already added, so duplicate paths in the view
        // model end up as a single entry.
        if (!streamDef.Directories.Any(x => x.UserSpecifiedPath.Equals(dir.Directory)))
        {
          streamDef.Directories.Add(dir);
        }
      }

      foreach (var param in other.Parameters)
      {
        // Builds a new Parameter model from each view model's Parameter.
        streamDef.Parameters.Add(new Hydrogen.Net.Core.Models.Parameter(param.Parameter));
      }

      foreach (var exFilter in other.ExclusionFilterGroups)
      {
        streamDef.ExclusionFilterGroups.Add(exFilter);
      }

      foreach (var incFilter in other.InclusionFilterGroups)
      {
        streamDef.InclusionFilterGroups.Add(incFilter);
      }

      return streamDef;
    }

    private void AddParameters(StreamDefinition other)
    {
      foreach (var param in other.Parameters)
      {
        Parameters.Add(new ParameterViewModel(param));
      }
    }

    private void AddExclusionFilterGroups(System.Collections.Generic.HashSet<ContentFilterGroup> filters)
    {
      foreach (var filter in filters)
      {
        ExclusionFilterGroups.Add(new ContentFilterGroupViewModel(filter));
      }
    }

    private void AddInclusionFilterGroups(System.Collections.Generic.HashSet<ContentFilterGroup> filters)
    {
      foreach (var filter in filters)
      {
        InclusionFilterGroups.Add(new ContentFilterGroupViewModel(filter));
      }
    }

    /// <summary>
    /// Each entry keeps only the path and the IncludeSubPaths flag, and NotifyChanges is raised
    /// once after all directories are added.
    /// </summary>
    private void AddDirectories(System.Collections.Generic.HashSet<StreamDefinitionDirectory> directoriesToAdd)
    {
      foreach (var dir in directoriesToAdd)
      {
        Directories.Add(new StreamDirectoryViewModel(dir.UserSpecifiedPath, dir.IncludeSubPaths));
      }
      NotifyChanges();
    }
  }
}
