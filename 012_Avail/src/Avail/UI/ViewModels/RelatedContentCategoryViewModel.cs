/*
 * Wraps either a Category or a ContentCategory as an editable row. The constructor copies the name
 * and visibility into local fields, and also copies the sort value for a ContentCategory. Edits
 * change only those fields, and IsModified compares them with the untouched source. IsHidden is
 * worked out from the visibility once, in the constructor. After that it and VisibilityState are
 * separate properties, so setting one leaves the other unchanged. Only the ContentCategory source
 * is exposed back to callers.
 */
using AVAIL.Infrastructure.Models;
using System;

namespace Avail.UI.ViewModels
{
    public class RelatedContentCategoryViewModel : ViewModelBase
    {
        /// <summary>
        /// Stays Guid.Empty when the parameterless constructor is used, because no source supplies
        /// an id.
        /// </summary>
        private Guid _id = Guid.Empty;
        private string _name;
        private int _sort;
        private bool _isMarkedForDelete;
        private bool _isNew;
        private bool _isHidden;
        private bool _isExpanded = true;
        private VisibilityState _visibilityState = VisibilityState.All;

        /// <summary>
        /// At most one of these two is non-null, depending on which constructor ran, and IsModified
        /// checks _category first.
        /// </summary>
        private readonly Category _category;
        private readonly ContentCategory _contentCategory;

        public RelatedContentCategoryViewModel()
        {
            
        }

        /// <summary>
        /// Chains to the empty parameterless constructor and then copies from the source. A null
        /// argument throws NullReferenceException when Id is read.
        /// </summary>
        public RelatedContentCategoryViewModel(ContentCategory category) : this()
        {
            _contentCategory = category;
            _id = _contentCategory.Id;

            _name = category.Name;
            _sort = category.Sort;
            _visibilityState = category.VisibilityState;
            // A Hidden source gives true here. Any other state, such as the default All, gives
            // false.
            _isHidden = _visibilityState == VisibilityState.Hidden;
        }

        /// <summary>
        /// Sort is not copied from a Category, so it stays at its default of 0 for these rows.
        /// </summary>
        public RelatedContentCategoryViewModel(Category category) : this()
        {
            _category = category;
            _id = _category.Id;

            _name = category.Name;
            _visibilityState = category.VisibilityState;
            _isHidden = _visibilityState == VisibilityState.Hidden;
        }

        public Guid Id => _id;
        public string Name
        {
            get => _name;
            set => Set(ref _name, value);
        }

        public int Sort
        {
            get => _sort;
            set => Set(ref _sort, value);
        }

        public bool IsMarkedForDelete
        {
            get => _isMarkedForDelete;
            set => Set(ref _isMarkedForDelete, value);
        }

        public bool IsNew
        {
            get => _isNew;
            set => Set(ref _isNew, value);
        }

        /// <summary>
        /// Compares against the source Category or ContentCategory; Sort is ignored, and new, delete-marked
        /// or sourceless items never count as modified.
        /// </summary>
        public bool IsModified => !IsNew && !IsMarkedForDelete && (_category != null
            ? (_category.Name != _name || !(_category.VisibilityState == _visibilityState))
            : _contentCategory != null && (_contentCategory.Name != _name || !(_contentCategory.VisibilityState == _visibilityState)));

        public bool IsHidden
        {
            get => _isHidden;
            set => Set(ref _isHidden, value);
        }

        public VisibilityState VisibilityState
        {
            get => _visibilityState;
            set => Set(ref _visibilityState, value);
        }

        public bool IsExpanded
        {
            get => _isExpanded;
            set => Set(ref _isExpanded, value);
        }

        public ContentCategory ContentCategory => _contentCategory;
    }
}
