/*
 * Holds the editable state of one content filter: include or exclude, file or directory target,
 * the matching function and its text parameter. It also keeps the offered function names in step
 * with that state. Each constructor builds the three option lists of enum descriptions first, then
 * sets properties, then calls ApplyFilterSelection so the function list matches the target.
 * Setting AppliesTo removes or restores the two size functions. Setting PreviousAssociation
 * updates the IsAndGrouped and IsOrGrouped flags. IsValidInput checks the parameter before the
 * filter is used.
 */
using AVAIL.Infrastructure;
using Avail.UI.Helpers;
using Hydrogen.Net.Core.Models;
using System;
using Avail.UI.Converters;
using System.Collections.ObjectModel;
using Hydrogen.Net.Core;

namespace Avail.UI.ViewModels
{
    public class ContentFilterViewModel : ViewModelBase
    {
	    private FilterType _type;
	    private FilterAppliesTo _appliesTo;
		private FilterFunction _function;
		private FilterFunction _previousFunction;
		private string _parameter;
		private FilterAssociation _previousAssociation;
	    private readonly EnumToDescriptionConverter _filterConverter = new EnumToDescriptionConverter();
		
		#region PROPERTIES

		public FilterType Type
		{
			set { Set(ref _type, value, "Type"); }
			get { return _type; }
		}

		public FilterAppliesTo AppliesTo
		{
			set
			{
				// The field is written directly rather than through Set, so the function list is
				// adjusted and AppliesTo is announced even when the value did not change.
				_appliesTo = value;

				if (value == FilterAppliesTo.Directory)
				{
					FilterOnDirectoriesSelection();
				}
				else if (value == FilterAppliesTo.File)
				{
					FilterOnFilesSelection();
				}

				NotifyPropertyChanged("AppliesTo");
			}
			get { return _appliesTo; }
		}

		public FilterFunction Function
		{
			set { Set(ref _function, value, "Function"); }
			get { return _function; }
		}
		
		public string Parameter
		{
			set { Set(ref _parameter, value, "Parameter"); }
			get { return _parameter; }
		}

		public FilterAssociation PreviousAssociation
		{
			set
			{
				_previousAssociation = value;

				// IsAndGrouped and IsOrGrouped are plain auto properties, so this setter raises
				// their change notifications itself below; at most one of them is true.
				if (_previousAssociation == FilterAssociation.And)
				{
					IsAndGrouped = true;
					IsOrGrouped = false;
				}
				else if(_previousAssociation == FilterAssociation.Or)
				{
					IsAndGrouped = false;
					IsOrGrouped = true;
				}
				else
				{
					IsAndGrouped = false;
					IsOrGrouped = false;
				}
				
				NotifyPropertyChanged("PreviousAssociation");
				NotifyPropertyChanged("IsAndGrouped");
				NotifyPropertyChanged("IsOrGrouped");
			}
			get { return _previousAssociation; }
		}

		public FilterFunction PreviousFunction
		{
		    set { Set(ref _previousFunction, value, "PreviousFunction"); }
		    get { return _previousFunction; }
		}

		public bool IsAndGrouped { get; set; }
		public bool IsOrGrouped { get; set; }

		public ObservableCollection<string> FilterTypes { get; set; }

		public ObservableCollection<string> FilterOnList { get; set; }

		public ObservableCollection<string> FilterFunctions { get; set; }

		#endregion
	    public ContentFilterViewModel()
		{
			// The option lists must exist before the AppliesTo setter runs, because that setter
			// adds to and removes from FilterFunctions.
			SetFilterSelections();

			Type = FilterType.Exclude;
			AppliesTo = FilterAppliesTo.File;
			Function = FilterFunction.Contains;
			Parameter = string.Empty;
		    PreviousAssociation = FilterAssociation.None;
			
			// Runs the list adjustment again now that PreviousAssociation is set, since the
			// AppliesTo setter above ran before it.
			ApplyFilterSelection();
		}
		
		/// <summary>
		/// AppliesTo is not assigned here, so it keeps the enum's default value, and
		/// ApplyFilterSelection picks the list from that.
		/// </summary>
		public ContentFilterViewModel(FilterType type, FilterAssociation association, FilterFunction previousFunction)
		{
			SetFilterSelections();

			Type = type;
			PreviousAssociation = association;
		    PreviousFunction = previousFunction;

            ApplyFilterSelection();
		}

		public ContentFilterViewModel(IndexFilter filter)
		{
			SetFilterSelections();

			// PreviousAssociation is set before AppliesTo so the AppliesTo setter already sees it;
			// PreviousFunction comes later, so ApplyFilterSelection repeats the adjustment with
			// both known.
			PreviousAssociation = filter.PreviousAssociation;
			AppliesTo = filter.AppliesTo;
			Function = filter.Function;
			Parameter = filter.Parameter;
			Type = filter.Type;
		    PreviousFunction = filter.PreviousFunction;

			ApplyFilterSelection();
		}

		/// <summary>
		/// The trimmed parameter must be non-empty, so null, "" and "   " all fail; for RegexMatch
		/// it must also pass Regexer.IsValidRegex.
		/// </summary>
		public bool IsValidInput()
		{
			var input = Parameter?.Trim();
			
			if (Function == FilterFunction.RegexMatch)
			{
				return !string.IsNullOrEmpty(input) && Regexer.IsValidRegex(input);
			}

			return !string.IsNullOrEmpty(input);
		}

		public void FilterOnDirectoriesSelection()
		{
			foreach (var filter in GetFileOnlyFilterFunctions())
			{
				if (FilterFunctions.Contains(filter))
				{
					FilterFunctions.Remove(filter);
				}
			}
		}
		
		/// <summary>
		/// Restores each missing size function unless the previous filter was joined with And and
		/// used that same function, in which case it is left out or removed. For example, with And
		/// and a previous SizeLessThan, only the SizeGreaterThan entry is kept. Restored entries
		/// are appended to the end of the list. Matching is done on description strings.
		/// </summary>
		public void FilterOnFilesSelection()
		{
			foreach (var filter in GetFileOnlyFilterFunctions())
			{
				if (!FilterFunctions.Contains(filter))
				{
					if (PreviousAssociation != FilterAssociation.And || !(_filterConverter.GetEnumDescription(PreviousFunction) == filter))
					{
						FilterFunctions.Add(filter);
					}
					continue;
				}

				if (PreviousAssociation == FilterAssociation.And && _filterConverter.GetEnumDescription(PreviousFunction) == filter)
				{
					FilterFunctions.Remove(filter);
				}
			}
		}

		/// <summary>
		/// Builds a fresh collection on every call; it only serves as the list of names to compare
		/// against FilterFunctions.
		/// </summary>
		private ObservableCollection <string> GetFileOnlyFilterFunctions()
		{
			return new ObservableCollection<string>
			{
				_filterConverter.GetEnumDescription(FilterFunction.SizeLessThan),
				_filterConverter.GetEnumDescription(FilterFunction.SizeGreaterThan)
			};
		}

		/// <summary>
		/// Called from the constructors, so an override runs before any derived constructor body.
		/// Each call replaces the collections with new instances without raising property
		/// notifications.
		/// </summary>
		protected virtual void SetFilterSelections()
		{
			FilterTypes = new ObservableCollection<string>();
			FilterOnList = new ObservableCollection<string>();
			FilterFunctions = new ObservableCollection<string>();

			FilterTypes.Add(_filterConverter.GetEnumDescription(FilterType.Exclude));
			FilterTypes.Add(_filterConverter.GetEnumDescription(FilterType.Include));

			FilterOnList.Add(_filterConverter.GetEnumDescription(FilterAppliesTo.File));
			FilterOnList.Add(_filterConverter.GetEnumDescription(FilterAppliesTo.Directory));

			FilterFunctions.Add(_filterConverter.GetEnumDescription(FilterFunction.Contains));
			FilterFunctions.Add(_filterConverter.GetEnumDescription(FilterFunction.StartsWith));
			FilterFunctions.Add(_filterConverter.GetEnumDescription(FilterFunction.EndsWith));
			FilterFunctions.Add(_filterConverter.GetEnumDescription(FilterFunction.RegexMatch));
			FilterFunctions.Add(_filterConverter.GetEnumDescription(FilterFunction.Matches));
			FilterFunctions.Add(_filterConverter.GetEnumDescription(FilterFunction.SizeLessThan));
			FilterFunctions.Add(_filterConverter.GetEnumDescription(FilterFunction.SizeGreaterThan));
		}

		private void ApplyFilterSelection()
		{
			if(AppliesTo == FilterAppliesTo.File)
			{
				FilterOnFilesSelection();
				return;
			}

			FilterOnDirectoriesSelection();
		}
	}
}
