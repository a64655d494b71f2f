/*
 * Keeps the parameter rows of a tag and the template items built from them, which are one per key
 * and hold every value under that key. The template items can be saved to and loaded from the
 * template of a Channel. LoadParameterTemplate and LoadParameterTemplateWithSort rebuild
 * ParameterTemplateItems from Channel.ParameterTemplate and Parameters. PersistParameterTemplate
 * writes the active items back with their positions. The Update and Remove methods keep the items
 * in step as single parameters change, and SetComboBoxRows refreshes ComboBoxNumbers to 1..N after
 * the item count changes. Channel, Parameters and ParameterDefinitions must be set before the load
 * methods run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Avail.UI.Interfaces;
using Hydrogen.Net.Core.Models;

using AVAIL.Infrastructure.Interfaces;

namespace Avail.UI.ViewModels
{
    public class TagViewModel : ViewModelBase
    {
        public object SortOrder
        {
            get { return _sortOrder; }
            set { Set(ref _sortOrder, value); }
        }

        public ObservableCollection<ParameterViewModel> Parameters
        {
            get { return _parameters; }
            set { Set(ref _parameters, value); }
        }
        public IChannel Channel
        {
            get { return _channel; }
            set { Set(ref _channel, value); }
        }
        public ParameterTemplateItemViewModel CurrentSelectedParameter { get; set; }
        public Status Status
        {
            get { return _status; }
            set { Set(ref _status, value); }
        }
        public ObservableCollection<IParameterDefinition> ParameterDefinitions
        {
            get
            {
                return _parameterDefinitions;
            }
            set { Set(ref _parameterDefinitions, value); }
        }

        public ObservableCollection<ParameterTemplateItemViewModel> ParameterTemplateItems
        {
            get { return _parameterTemplateItems; }
            set { Set(ref _parameterTemplateItems, value); }
        }
        public object SharedNumberRows
        {
            get { return _sharedNumberRows; }
            set { Set(ref _sharedNumberRows, value); }
        }

        public ObservableCollection<string> KeyOrder
        {
            get { return _keyOrder; }
            set { Set(ref _keyOrder, value); }
        }
        public ObservableCollection<int> ComboBoxNumbers
        {
            get { return _comboBoxNumbers; }
            set { Set(ref _comboBoxNumbers, value); }
        }

        /// <summary>
        /// Keys of ParameterTemplateItems in display order, captured by SaveKeyOrder. It stays null
        /// until SaveKeyOrder first runs.
        /// </summary>
        private ObservableCollection<string> _keyOrder;
        private ObservableCollection<ParameterViewModel> _parameters;
        private ObservableCollection<IParameterDefinition> _parameterDefinitions;
        private object _sortOrder;
        private ObservableCollection<int> _comboBoxNumbers;
        private object _sharedNumberRows;
        private Status _status = Status.NotBusy;
        /// <summary>
        /// Filled only by code outside this class. Once ClearParameterDefinitionsViewModel runs it
        /// stays null.
        /// </summary>
        private ObservableCollection<ParameterDefinitionViewModel> _parameterDefinitionsViewModel = new ObservableCollection<ParameterDefinitionViewModel>();
        private ObservableCollection<ParameterTemplateItemViewModel> _parameterTemplateItems = new ObservableCollection<ParameterTemplateItemViewModel>();
        private IChannel _channel;

        /// <summary>
        /// Only ParameterDefinitions is created here. Parameters, KeyOrder and ComboBoxNumbers
        /// start null and must be set before methods that read them.
        /// </summary>
        public TagViewModel()
        {
            ParameterDefinitions = new ObservableCollection<IParameterDefinition>();
        }

        /// <summary>
        /// Walks from the end so that RemoveAt does not shift the rows still to be checked. Every
        /// row with the same key and value as param is disposed and removed, not just the first
        /// one.
        /// </summary>
        public void RemoveParameter(IParameter param)
        {
            for (int i = _parameters.Count - 1; i >= 0; i--)
            {
                if (RemoveParameter(_parameters[i], param))
                {
                    _parameters.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Drops the channel reference, disposes and clears the parameter rows and the current
        /// selection, then empties the template items. The Channel setter is bypassed, so no change
        /// notification is raised for it.
        /// </summary>
        public void Reset()
        {
            if (_channel != null)
            {
                _channel = null;
            }
            ClearParameters();
            ParameterTemplateItems.Clear();
        }
        public void ClearParameters()
        {
            if (_parameters != null)
            {
                // Each row is disposed before the list is cleared. The selected template item is
                // disposed and set to null as well.
                for (var i = 0; i < _parameters.Count; i++)
                {
                    _parameters[i].Dispose();
                }
                _parameters.Clear();
            }
            if (CurrentSelectedParameter != null)
            {
                CurrentSelectedParameter.Dispose();
                CurrentSelectedParameter = null;
            }
        }
        public void ClearParameterDefinitionsViewModel()
        {
            if (_parameterDefinitionsViewModel != null)
            {
                for (var i = 0; i < _parameterDefinitionsViewModel.Count; i++)
                {
                    _parameterDefinitionsViewModel[i].Dispose();
                }
                _parameterDefinitionsViewModel.Clear();
                // After this the field is null, so later calls do nothing.
                _parameterDefinitionsViewModel = null;
            }
        }


        /// <summary>
        /// Captures the current item keys in display order. LoadParameterTemplateWithSort calls
        /// this before it clears the items, so that keys not in the persisted template keep their
        /// previous position. The same collection is reused when it exists.
        /// </summary>
        public void SaveKeyOrder()
        {
            if (KeyOrder == null)
            {
                KeyOrder = new ObservableCollection<string>();
            }
            else
            {
                KeyOrder.Clear();
            }

            if (ParameterTemplateItems.Count > 0)
            {
                foreach (var item in ParameterTemplateItems)
                {
                    KeyOrder.Add(item.Key.ToString());
                }
            }

        }
        /// <summary>
        /// Takes vm's value out of the item with vm's key. Only one empty item is removed per call:
        /// the last one found in the walk. For example, with items A{x} and B{y}, removing key A
        /// value x empties A, so index 0 is removed and the combo rows are rebuilt.
        /// </summary>
        public void RemoveItemFromParameterTemplate(ParameterViewModel vm)
        {
            bool itemWasRemoved = false;
            int targetIndex = 0;
            int i = 0;
            foreach (var value in ParameterTemplateItems)
            {
                if (value.Key == vm.Key)
                {
                    value.RemoveParameterValue(vm.Value);
                }
                if (!value.Values.Any())
                {
                    targetIndex = i;
                    itemWasRemoved = true;
                }
                i++;
            }
            if (itemWasRemoved)
            {
                RemoveStaleParameterTemplateItem(targetIndex);
            }
        }

        /// <summary>
        /// Finds every row whose key and value both equal vm's. With two or more matches, the first
        /// gets InvalidateCount and only the second is removed. For example, matches at [2, 5] call
        /// Parameters[2].InvalidateCount() and remove index 5. Any third match stays.
        /// </summary>
        public void UpdateParemeterList(ParameterViewModel vm)
        {
            List<int>tobeRemovedIndex =new List<int>();

            for (var i = 0; i < Parameters.Count; i ++)
            {
                var param = Parameters[i];
                if (param.Key == vm.Key && param.Value == vm.Value)
                {
                   tobeRemovedIndex.Add(i);
                }
            }

            if (tobeRemovedIndex.Count  > 1)
            {
                Parameters[tobeRemovedIndex[0]].InvalidateCount();
                Parameters.RemoveAt(tobeRemovedIndex[1]);
            }

        }

        /// <summary>
        /// Moves vm's value from the item with its original key to the item with its current key.
        /// If no item has the current key, a new one is appended. The stale index is recorded
        /// before that append, and the append goes to the end, so the index still points at the
        /// empty item when it is removed.
        /// </summary>
        public void UpdateParameterTemplate(ParameterViewModel vm)
        {
            bool found = false;
            bool isStale = false;
            int targetIndex = 0;
            int i = 0;
            foreach (var value in ParameterTemplateItems)
            {
                if (value.Key == vm.OriginalParameter.Key)
                {
                    value.RemoveParameterValue(vm.OriginalParameter.Value);
                }
                if (value.Key == vm.Key)
                {
                    value.AddParameterValue(vm.Value);
                    found = true;
                }
                if (value.Values.Count == 0)
                {
                    targetIndex = i;
                    isStale = true;
                }
                i++;
            }
            if (!found)
            {
                AddNewParameterTemplateItem(vm);
            }
            if (isStale)
            {
                RemoveStaleParameterTemplateItem(targetIndex);
            }
        }

        /// <summary>
        /// Looks the definition up by exact, case-sensitive Name, unlike the lowered-name lookups
        /// elsewhere. When there is no match, null is passed to the row.
        /// </summary>
        public void ResetParameter(ParameterViewModel vm)
        {
            var definition = ParameterDefinitions.FirstOrDefault(x => x.Name == vm.Key);
            vm.ResetParameter(definition);
        }

        /// <summary>
        /// A parameter template item needs to be deleted because it's empty
        /// </summary>
        /// <param name="index">Target index</param>
        public void RemoveStaleParameterTemplateItem(int index)
        {
            ParameterTemplateItems.RemoveAt(index);
            // ComboBoxNumbers must shrink with the item count, so it is rebuilt here.
            SetComboBoxRows();
        }

        /// <summary>
        /// Add a parameter templateItem for a param, in this case
        /// because client added a new parameter tag
        /// </summary>
        /// <param name="vm"></param>
        public void AddNewParameterTemplateItem(ParameterViewModel vm)
        {
            // The definition match compares Name_Lowered with the lowercased key, so keys are
            // matched without regard to case.
            bool isReserved = false;
            var def = ParameterDefinitions.FirstOrDefault(x => x.Name_Lowered == vm.Key.ToLowerInvariant());
            if (def != null)
            {
                isReserved = def.IsReserved;
            }
            // ComboBoxNumbers holds 1..N for N items, so the new item gets N+1. For example, with
            // three items the sort order is 4. ComboBoxNumbers is not rebuilt here, so it keeps
            // the old count.
            var sortOrder = ComboBoxNumbers.Count + 1;
            var newItem = new ParameterTemplateItemViewModel(vm.Key, new List<string> { }, sortOrder, false, isReserved);
            newItem.AddParameterValue(vm.Value);
            ParameterTemplateItems.Add(newItem);
        }

        /// <summary>
        /// When parameters are loaded the persisted parameters
        /// need to be loaded in, with their sortOrder, then
        /// those values are used to sort the actually loaded parameters
        /// to honor the order that the users wants, but then 
        /// the active state of the persisted parameters need to mirror 
        /// to the actual loaded parameters. Then the
        /// remainder of the loaded parameters need to be added
        /// in the KeyOrder they wer in.
        /// </summary>
        public void LoadParameterTemplateWithSort()
        {

            // This must run before the Clear below, because once the items are gone KeyOrder would
            // be empty.
            SaveKeyOrder();

            // The old collection is emptied for anything still bound to it, and then a fresh
            // instance is assigned through Set.
            ParameterTemplateItems.Clear();
            
            ParameterTemplateItems = new ObservableCollection<ParameterTemplateItemViewModel>();

            var tempParameterTemplateItems = new List<ParameterTemplateItemViewModel>();

            // Persisted keys that no current parameter has are skipped. The ones kept use their
            // saved SortOrder and true for the fourth constructor flag.
            if (Channel.ParameterTemplate != null && Channel.ParameterTemplate.ParameterTemplateItems != null)
            {
                foreach (ParameterTemplateItem persistedItem in Channel.ParameterTemplate.ParameterTemplateItems)
                {
                    if (Parameters != null && Parameters.Any(x => x.Key == persistedItem.Key))
                    {
                        var isReserved = false;
                        var def = ParameterDefinitions.FirstOrDefault(x => x.Name_Lowered == persistedItem.Key.ToLowerInvariant());

                        if (def != null)
                        {
                            isReserved = def.IsReserved;
                        }
                        var newItem = new ParameterTemplateItemViewModel(persistedItem.Key, new List<string> { }, persistedItem.SortOrder, true, isReserved);
                        tempParameterTemplateItems.Add(newItem);
                    }
                }
            }

            if (Parameters != null)
            {
                var nextMaxSort = 0;
                foreach (var pvm in Parameters)
                {
                    if (!tempParameterTemplateItems.Any(x => x.Key == pvm.Key))
                    {
                        // The earlier position is found case-insensitively. A key missing from
                        // KeyOrder gets Count+1. For example, with KeyOrder [Room, Floor], key
                        // "floor" gets 1 and "Zone" gets 3.
                        nextMaxSort = KeyOrder.IndexOf(KeyOrder.FirstOrDefault(x => x.ToLower() == pvm.Key.ToLower()));
                        if (nextMaxSort == -1)
                        {
                            nextMaxSort = KeyOrder.Count+1;
                        }
                        var isReserved = false;
                        var def = ParameterDefinitions.FirstOrDefault(x => x.Name_Lowered == pvm.Key.ToLowerInvariant());

                        if (def != null)
                        {
                            isReserved = def.IsReserved;
                        }

                        var newItem = new ParameterTemplateItemViewModel(pvm.Key, new List<string> { }, nextMaxSort, false, isReserved);
                        tempParameterTemplateItems.Add(newItem);
                    }


                    // Every parameter adds its value to the item for its key, whether that item is
                    // persisted or new. An item therefore collects all values under that key.
                    ParameterTemplateItemViewModel match =
                        tempParameterTemplateItems.FirstOrDefault(x => x.Key == pvm.Key);
                    match.AddParameterValue(pvm.Value);
                }
            }

            // OrderBy is a stable sort. When a persisted position equals a KeyOrder index, the
            // item added first keeps first place, and persisted items are always added first.
            tempParameterTemplateItems = tempParameterTemplateItems.OrderBy(x => x.SortOrder).ToList();

            foreach (ParameterTemplateItemViewModel tempItem in tempParameterTemplateItems)
            {
                ParameterTemplateItems.Add(tempItem);
            }

            // The selection becomes the first item after sorting, or null when there are no items.
            CurrentSelectedParameter = null;
            CurrentSelectedParameter = ParameterTemplateItems.FirstOrDefault();
            SetComboBoxRows();
            LOG.Debug("TagViewModel.LoadParmeterTemplate(): Finished loading");
        }
        /// <summary>
        /// Builds items in two passes. The first pass adds persisted keys still present in
        /// Parameters, in template order with their saved SortOrder. The second appends every other
        /// key with sort orders counting on from the persisted count. For example, with two
        /// persisted matches, new keys get 3, 4 and so on. Channel must not be null.
        /// </summary>
        public void LoadParameterTemplate()
        {
            LOG.Debug("Loading parameter template data");

            ParameterTemplateItems.Clear();
            
            ParameterTemplateItems = new ObservableCollection<ParameterTemplateItemViewModel>();
            if (Channel.ParameterTemplate != null && Channel.ParameterTemplate.ParameterTemplateItems != null)
            {
                foreach (ParameterTemplateItem persistedItem in Channel.ParameterTemplate.ParameterTemplateItems)
                {
                    if (Parameters != null && Parameters.Any(x => x.Key == persistedItem.Key))
                    {
                        var isReserved = false;
                        var def = ParameterDefinitions.FirstOrDefault(x => x.Name_Lowered == persistedItem.Key.ToLowerInvariant());
                        if (def != null)
                        {
                            isReserved = def.IsReserved;
                        }
                        var item = new ParameterTemplateItemViewModel(persistedItem.Key, new List<string> { }, persistedItem.SortOrder, true, isReserved );
                        ParameterTemplateItems.Add(item);
                    }
                }
                // When IsAll is false, SharedNumberRows is set to the number of persisted items
                // that matched, which may be 0.
                if (!Channel.ParameterTemplate.IsAll)
                {
                    SharedNumberRows = ParameterTemplateItems.Count;
                }
            }

            if (Parameters != null)
            {
                int maxSortOrder =  ParameterTemplateItems.Count();
                foreach (var pvm in Parameters)
                {
                    if (!ParameterTemplateItems.Any(x => x.Key == pvm.Key))
                    {
                        maxSortOrder++;
                        var isReserved = false;
                        var def = ParameterDefinitions.FirstOrDefault(x => x.Name_Lowered == pvm.Key.ToLowerInvariant());
                        if (def != null)
                        {
                            isReserved = def.IsReserved;
                        }
                        var newItem = new ParameterTemplateItemViewModel(pvm.Key, new List<string> { }, maxSortOrder, false, isReserved);
                        ParameterTemplateItems.Add(newItem);
                    }
                    ParameterTemplateItemViewModel match =
                        ParameterTemplateItems.FirstOrDefault(x => x.Key == pvm.Key);
                    match.AddParameterValue(pvm.Value);
                }
            }

            CurrentSelectedParameter = ParameterTemplateItems.FirstOrDefault();

            // The (int) cast is reached only when the template exists and IsAll is false, in which
            // case SharedNumberRows was set above. Inside this branch, ParameterTemplate is not null.
            if (Channel.ParameterTemplate != null && (Channel.ParameterTemplate.IsAll || ((int)SharedNumberRows) == 0))
            {
                // SharedNumberRows becomes the stored template count when the rebuilt items differ
                // from it. A template with stored items also stops being marked IsAll.
                if (ParameterTemplateItems.Count != Channel.ParameterTemplate.ParameterTemplateItems.Count)
                {
                    SharedNumberRows = Channel.ParameterTemplate.ParameterTemplateItems.Count;
                }
                if (Channel.ParameterTemplate != null && Channel.ParameterTemplate.ParameterTemplateItems.Count > 0)
                {
                    Channel.ParameterTemplate.IsAll = false;
                }
            }

            // If no item is active, every item is made active. An empty item list is left as it
            // is.
            if (ParameterTemplateItems.All(x => x.IsActive == false))
            {
                foreach (ParameterTemplateItemViewModel item in ParameterTemplateItems)
                {
                    item.IsActive = true;
                }
            }

            SetComboBoxRows();
            LOG.Debug("TagViewModel.LoadParmeterTemplate(): Finished loading");
        }

        /// <summary>
        /// IsAll is set on an existing template even when there are no items. Stored items are
        /// rewritten only when items exist. Each stored SortOrder is the item's position among all
        /// items, but only active ones are stored. For example, A active, B inactive, C active
        /// stores A at 0 and C at 2.
        /// </summary>
        public void PersistParameterTemplate(bool isAll = false)
        {
            LOG.Debug("Persisting parameter template in memory");
            if (Channel != null && Channel.ParameterTemplate != null)
            {
                Channel.ParameterTemplate.IsAll = isAll;
            }
            if (ParameterTemplateItems.Count > 0 && Channel != null)
            {

                if (Channel.ParameterTemplate == null)
                {
                    Channel.ParameterTemplate = new ParameterTemplate();
                }
                
                // The old stored entries are cleared first, so entries that are now inactive or
                // removed do not survive.
                Channel.ParameterTemplate.ParameterTemplateItems.Clear();
                var i = 0;
                foreach (var ptiModel in ParameterTemplateItems)
                {
                    var newItem = new ParameterTemplateItem { Key = ptiModel.Key, IsShared = ptiModel.IsActive, SortOrder = i };
                    if (newItem.IsShared)
                    {
                        Channel.ParameterTemplate.ParameterTemplateItems.Add(newItem);
                    }
                    i++;
                }
            }
        }
        
        /// <summary>
        /// The net effect is that item is removed and the rest are copied, in the same order, into
        /// a new collection instance. The property is then announced again explicitly.
        /// </summary>
        public void SwapParameterTemplateItem(ParameterTemplateItemViewModel item)
        {
            ParameterTemplateItems.Remove(item);
            IList<ParameterTemplateItemViewModel> ptis = new List<ParameterTemplateItemViewModel>();

            foreach (var p in ParameterTemplateItems)
            {
                ptis.Add(p);
            }

            ParameterTemplateItems = new ObservableCollection<ParameterTemplateItemViewModel>();

            foreach (var p in ptis)
            {
                ParameterTemplateItems.Add(p);
            }

            NotifyPropertyChanged("ParameterTemplateItems");

        }
        /// <summary>
        /// Builds 1..Count as a new collection, for example {1, 2, 3} for three items. It is empty
        /// when there are no items.
        /// </summary>
        public void SetComboBoxRows()
        {
            var list = new List<int>();
            for (int i = 1; i <= ParameterTemplateItems.Count; i++)
            {
                list.Add(i);
            }
            ComboBoxNumbers = new ObservableCollection<int>(list);
        }

        public void AddParameter(IParameter parameter)
        {
            // Parameters must already exist. The row is made by the factory on ParameterViewModel.
            Parameters.Add(ParameterViewModel.CreateParameterViewModel(parameter));
        }
        public void SetParameters(IList<ParameterViewModel> parameters)
        {
            // The list is copied into a new collection, and the previous rows are replaced without
            // being disposed here.
            Parameters =
                new ObservableCollection<ParameterViewModel>(parameters);
        }
        public void SetParameterDefinitions(List<IParameterDefinition> definitions)
        {
            // The existing instance is refilled rather than replaced, so anything bound to
            // ParameterDefinitions sees the change.
            ParameterDefinitions.Clear();
            foreach (var parameterDefinition in definitions)
            {
                var definition = parameterDefinition;
                ParameterDefinitions.Add(definition);
            }
        }

        /// <summary>
        /// Every row that ParameterViewModel.Equals reports equal to oldParameter receives
        /// newParameter, not only the first one.
        /// </summary>
        public void ReplaceParameter(IParameter oldParameter, IParameter newParameter)
        {
            foreach (ParameterViewModel param in _parameters)
            {
                if (param.Equals(oldParameter))
                {
                    UpdateParameter(param, newParameter);
                }
            }
        }
        /// <summary>
        /// Applies param to every row with no key check, so every row ends up holding the same
        /// parameter.
        /// </summary>
        public void UpdateParameter(IParameter param)
        {
            foreach (ParameterViewModel vm in _parameters)
            {
                UpdateParameter(vm, param);
            }
        }

        private void UpdateParameter(ParameterViewModel vm, IParameter param)
        {
            vm.SetParameter(param);
        }
        /// <summary>
        /// A match needs both key and value equal. The row is disposed here, and the caller removes
        /// it from the list.
        /// </summary>
        private bool RemoveParameter(ParameterViewModel vm, IParameter param)
        {
            if (vm.Parameter.Key == param.Key && vm.Parameter.Value == param.Value)
            {
                vm.Dispose();
                return true;
            }
            return false;
        }
    }

}
