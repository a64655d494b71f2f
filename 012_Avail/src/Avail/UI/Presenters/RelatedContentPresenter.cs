using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Avail.UI.Commands;
using Avail.UI.ViewModels;
using Avail.UI.Views;
using AVAIL.Infrastructure.Interfaces;
using AVAIL.Infrastructure.Models;

namespace Avail.UI.Presenters
{
    /// <summary>
    /// The related content side panel: loads the content related to the item it is opened for
    /// (and keeps that item while other content is selected or dragged onto it), relates dropped
    /// content to it and manages the categories relations are filed under.
    /// </summary>
    public class RelatedContentPresenter : SidePanelPresenterBase<RelatedContentView, RelatedContentPanelViewModel>
    {
        private readonly IContentService _contentService;

        private ICommand _showRelatedContentCommand;
        private ICommand _addRelatedContentCommand;
        private ICommand _manageCategoriesCommand;

        public RelatedContentPresenter(IErrorCodeMapService errorCodeMapService, IContentService contentService) : base(errorCodeMapService)
        {
            SidePanelMode = SidePanelMode.RelatedContent;
            _contentService = contentService;
            OnInitialize();
        }

        public override void RegisterCommands()
        {
            ChannelCommands.ShowRelatedContentCommand.Register(_showRelatedContentCommand = new RelayCommand<ContentViewModel>(OnShowRelatedContent));
            ChannelCommands.AddRelatedContentCommand.Register(_addRelatedContentCommand = new RelayCommand<AddRelatedContentRequest>(OnAddRelatedContent));
            ChannelCommands.ManageRelatedContentCategoriesCommand.Register(_manageCategoriesCommand = new RelayCommand(OnManageCategories));
        }

        public override void UnregisterCommands()
        {
            ChannelCommands.ShowRelatedContentCommand.Unregister(_showRelatedContentCommand);
            ChannelCommands.AddRelatedContentCommand.Unregister(_addRelatedContentCommand);
            ChannelCommands.ManageRelatedContentCategoriesCommand.Unregister(_manageCategoriesCommand);
        }

        private async void OnShowRelatedContent(ContentViewModel item)
        {
            try
            {
                var content = item?.Content;
                ViewModel.Reset();
                if (content == null)
                {
                    return;
                }
                ViewModel.Content = content;
                var response = await _contentService.GetRelatedContentAsync(content.Id);
                // The panel may have been opened for other content while this one loaded.
                if (ViewModel.Content != content || response?.Results == null)
                {
                    return;
                }
                foreach (var related in response.Results)
                {
                    ViewModel.RelatedContent.Add(new RelatedContentViewModel(related));
                }
            }
            catch (Exception e)
            {
                LOG.Error("Failed to load the related content - ERROR ", e);
            }
        }

        /// <summary>
        /// Relates the dropped content to the shown content under the request's category, else
        /// under the one chosen (or created) in the category dialog.
        /// </summary>
        private async void OnAddRelatedContent(AddRelatedContentRequest request)
        {
            try
            {
                var content = ViewModel.Content;
                if (content == null || request?.Data == null)
                {
                    return;
                }
                var categoryId = request.Category?.Id ?? (await EditCategories(false))?.Id;
                if (categoryId == null)
                {
                    return;
                }
                foreach (var target in request.Data.ContentIds.Where(id => id != content.Id))
                {
                    var response = await _contentService.CreateRelatedContentAsync(content, new CreateRelatedContentRequest { TargetContentId = target, CategoryId = categoryId.Value });
                    foreach (var related in response?.Results ?? Enumerable.Empty<RelatedContent>())
                    {
                        ViewModel.RelatedContent.Add(new RelatedContentViewModel(related));
                    }
                }
            }
            catch (Exception e)
            {
                LOG.Error("Failed to add the related content - ERROR ", e);
            }
        }

        private async void OnManageCategories()
        {
            try
            {
                await EditCategories(true);
            }
            catch (Exception e)
            {
                LOG.Error("Failed to save the categories - ERROR ", e);
            }
        }

        /// <summary>
        /// Shows the plan's categories in the category dialog; on OK the new ones are created, the
        /// changed ones updated and the removed ones deleted. Gives the chosen category, or null
        /// when the dialog is cancelled.
        /// </summary>
        private async Task<Category> EditCategories(bool isManageMode)
        {
            var dialog = new AddRelatedContentCategoryViewModel(isManageMode);
            var categories = (await _contentService.GetRelatedContentCategoriesAsync())?.Values?.ToList() ?? new List<Category>();
            categories.ForEach(c => dialog.AddCategory(new RelatedContentCategoryViewModel(c)));
            if (new RelatedContentCategoryView(dialog) { Owner = Application.Current.MainWindow }.ShowDialog() != true)
            {
                return null;
            }

            var created = new List<Category>();
            if (dialog.NewCategories.Any())
            {
                var response = await _contentService.CreateRelatedContentCategoryAsync(dialog.NewCategories.Select(c => new Category { Name = c.Name, VisibilityState = c.VisibilityState }).ToList());
                created.AddRange(response?.Value ?? Enumerable.Empty<Category>());
            }
            if (dialog.ModifiedCategories.Any())
            {
                await _contentService.UpdateRelatedContentCategoriesAsync(dialog.ModifiedCategories.Select(c => new UpdateCategoryRequest { Id = c.Id, Name = c.Name, VisibilityState = c.VisibilityState }).ToList());
            }
            foreach (var deleted in categories.Where(c => dialog.DeletedCategories.Any(d => d.Id == c.Id)))
            {
                await _contentService.DeleteRelatedContentCategoryAsync(deleted);
            }

            var chosen = dialog.CurrentCategory;
            return chosen == null ? null : chosen.IsNew ? created.FirstOrDefault(c => c.Name == chosen.Name) : categories.FirstOrDefault(c => c.Id == chosen.Id);
        }
    }
}
