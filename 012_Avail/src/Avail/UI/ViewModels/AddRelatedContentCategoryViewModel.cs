using Avail.UI.Interfaces;
using Hydrogen.Net.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace Avail.UI.ViewModels
{
    /// <summary>
    /// Creating related content view model
    /// </summary>
    /// <seealso cref="Avail.UI.ViewModels.ViewModelBase" />
    /// <seealso cref="Avail.UI.Interfaces.IStatusProvider" />
    public class AddRelatedContentCategoryViewModel : ViewModelBase, IStatusProvider
    {
        #region Private Fields

        private Status _status;
        private RelatedContentCategoryViewModel _newCategory = new RelatedContentCategoryViewModel();
        private bool _isCreatingCategory;
        private bool _isManageMode;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the cancellation token source.
        /// </summary>
        /// <value>
        /// The cancellation token source.
        /// </value>
        public CancellationTokenSource CancellationToken { get; set; } = new CancellationTokenSource();

        /// <summary>
        /// Gets or sets the available categories.
        /// </summary>
        /// <value>
        /// The available categories.
        /// </value>
        public ObservableCollection<RelatedContentCategoryViewModel> AvailableCategories { get; set; }

        /// <summary>
        /// Gets or sets the current category.
        /// </summary>
        /// <value>
        /// The current category.
        /// </value>
        public RelatedContentCategoryViewModel CurrentCategory { get; set; }

        /// <summary>
        /// Gets or sets the new category.
        /// </summary>
        /// <value>
        /// The new category.
        /// </value>
        public RelatedContentCategoryViewModel NewCategory
        {
            get => _newCategory;
            set => Set(ref _newCategory, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is creating category.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is creating category; otherwise, <c>false</c>.
        /// </value>
        public bool IsCreatingCategory
        {
            get => _isCreatingCategory;
            set => Set(ref _isCreatingCategory, value);
        }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>
        /// The status.
        /// </value>
        public Status Status
        {
            get => _status;
            set => Set(ref _status, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is manage mode.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is manage mode; otherwise, <c>false</c>.
        /// </value>
        public bool IsManageMode
        {
            get => _isManageMode;
            set => Set(ref _isManageMode, value);
        }

        /// <summary>
        /// Category name must be unique
        /// </summary>
        public string NewCategoryNameWarning => $"Category name \"{NewCategory.Name}\" must be unique";

        /// <summary>
        /// The title is chosen from the mode alone: "Assign Category" unless in manage mode.
        /// </summary>
        public string WindowTitle
        {
            get
            {
                if (!_isManageMode)
                    return "Assign Category";
                else
                    return "Manage Categories";
            }
        }

        /// <summary>
        /// Gets the create category visibility.
        /// </summary>
        /// <value>
        /// The create category visibility.
        /// </value>
        public Visibility CreateCategoryVisibility
        {
            get
            {
                // The create button needs both rules: CanOnAddNewCategory must allow it and the
                // user must hold the "Channel.SeeCreate" credential.
                if (!CanOnAddNewCategory() || !ApplicationContext.LocalCredentials.GetObject<bool>("Channel.SeeCreate"))
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }
        #endregion

        #region Commands

        /// <summary>
        /// Called when [add new category command].
        /// </summary>
        /// <value>
        /// The on add new category command.
        /// </value>
        public ICommand OnAddNewCategoryCommand => new RelayCommand(OnAddNewCategory, CanOnAddNewCategory);

        /// <summary>
        /// Adds the new category command.
        /// </summary>
        /// <value>
        /// The add new category command.
        /// </value>
        public ICommand AddNewCategoryCommand => new RelayCommand(AddNewCategory, CanAddNewCategory);

        /// <summary>
        /// Cancels the new category command.
        /// </summary>
        /// <value>
        /// The cancel new category command.
        /// </value>
        public ICommand CancelNewCategoryCommand => new RelayCommand(CancelNewCategory);

        /// <summary>
        /// No can-execute rule; the category arrives as the command parameter.
        /// </summary>
        public ICommand OnDeleteCategoryCommand => new RelayCommand<RelatedContentCategoryViewModel>(DeleteCategory);

        public ICommand HideShowCategoryCommand => new RelayCommand<RelatedContentCategoryViewModel>(OnHideShowCategory);
        
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the deleted categories.
        /// </summary>
        /// <value>
        /// The deleted categories.
        /// </value>
        public IEnumerable<RelatedContentCategoryViewModel> DeletedCategories => AvailableCategories.Where(x => x.IsMarkedForDelete);

        /// <summary>
        /// Gets the new categories.
        /// </summary>
        /// <value>
        /// The new categories.
        /// </value>
        public IEnumerable<RelatedContentCategoryViewModel> NewCategories => AvailableCategories.Where(x => x.IsNew);

        /// <summary>
        /// Gets the modified categories.
        /// </summary>
        /// <value>
        /// The modified categories.
        /// </value>
        public IEnumerable<RelatedContentCategoryViewModel> ModifiedCategories => AvailableCategories.Where(x => x.IsModified);
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AddRelatedContentCategoryViewModel"/> class.
        /// </summary>
        public AddRelatedContentCategoryViewModel(bool isManageMode = false)
        {
            // Initialize must run first because it creates AvailableCategories, which
            // CanOnAddNewCategory and the category queries read. The mode is set through the
            // field, so no change notification is raised during construction.
            Initialize();
            _isManageMode = isManageMode;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Adds the category.
        /// </summary>
        /// <param name="category">The category.</param>
        public void AddCategory(RelatedContentCategoryViewModel category)
        {
            // Adding an instance already in the list is ignored, as decided by Contains.
            if (!AvailableCategories.Contains(category))
                AvailableCategories.Add(category);

            // The collection raises its own change events; this one is for bindings on the
            // property itself.
            NotifyPropertyChanged(nameof(AvailableCategories));
        }

        public void OnHideShowCategory(RelatedContentCategoryViewModel category)
        {
            // Toggles between Active and Hidden; any state for which IsHidden is false becomes
            // Hidden.
            if (category.IsHidden)
                category.VisibilityState = AVAIL.Infrastructure.Models.VisibilityState.Active;
            else
                category.VisibilityState = AVAIL.Infrastructure.Models.VisibilityState.Hidden;
        }

        public void DeleteCategory(RelatedContentCategoryViewModel category)
        {
            // Only categories with IsNew set are removed here; any other category stays in the
            // list.
            if (category.IsNew)
                AvailableCategories.Remove(category);

            // Removing a new category can make CanOnAddNewCategory true again in assign mode, so
            // the create button visibility is queried again.
            NotifyPropertyChanged(nameof(CreateCategoryVisibility));
        }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public void Clear()
        {
            // Leaves creation mode as well; NewCategory and CurrentCategory keep their values.
            AvailableCategories.Clear();
            IsCreatingCategory = false;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        private void Initialize()
        {
            AvailableCategories = new ObservableCollection<RelatedContentCategoryViewModel>();
        }

        /// <summary>
        /// Called when [add new category].
        /// </summary>
        private void OnAddNewCategory()
        {
            try
            {
                IsCreatingCategory = true;
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        /// <summary>
        /// Adds the new category.
        /// </summary>
        private void AddNewCategory()
        {
            try
            {
                // The name is copied into a fresh object rather than adding NewCategory itself, so
                // resetting the editor below leaves the added entry unchanged.
                var category = new RelatedContentCategoryViewModel()
                {
                    Name = NewCategory.Name,
                    IsNew = true
                };

                AddCategory(category);
                // The category just created becomes the current selection.
                CurrentCategory = category;

                NewCategory = new RelatedContentCategoryViewModel();

                // In assign mode one new category now exists, so CanOnAddNewCategory turns false
                // and the create button collapses.
                NotifyPropertyChanged(nameof(CreateCategoryVisibility));
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
            finally
            {
                // Creation mode ends whether adding succeeded or failed.
                IsCreatingCategory = false;
            }
        }

        /// <summary>
        /// Determines whether this instance [can add new category].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance [can add new category]; otherwise, <c>false</c>.
        /// </returns>
        private bool CanAddNewCategory()
        {
            // The name must be non-empty and differ from every existing name. The comparison is
            // exact and case-sensitive, so "News" and "news" can both exist, and a name of only
            // spaces passes.
            var result = !String.IsNullOrEmpty(NewCategory.Name) &&
                         !AvailableCategories.Any(x => x.Name == NewCategory.Name);

            return result;
        }

        /// <summary>
        /// Determines whether this instance [can on add new category].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance [can on add new category]; otherwise, <c>false</c>.
        /// </returns>
        private bool CanOnAddNewCategory()
        {
            // Assign mode allows at most one new category at a time; manage mode has no limit.
            if (!IsManageMode)
                return AvailableCategories.Count(x => x.IsNew) < 1;
            else
                return true;
        }

        /// <summary>
        /// Cancels the new category.
        /// </summary>
        private void CancelNewCategory()
        {
            try
            {
                // A fresh NewCategory discards whatever name was typed.
                NewCategory = new RelatedContentCategoryViewModel();
                IsCreatingCategory = false;
                NotifyPropertyChanged(nameof(CreateCategoryVisibility));
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        #endregion
    }
}
