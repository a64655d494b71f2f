using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Avail.UI.Commands;
using Avail.UI.Interfaces;
using Avail.UI.ViewModels;
using Avail.UI.Views;
using AVAIL.Infrastructure.Events;
using AVAIL.Infrastructure.Interfaces;
using Hydrogen.Net.Core.Models;
using Microsoft.Extensions.DependencyInjection;
using static Hydrogen.Net.Core.Events.ContentEvents;

namespace Avail.UI.Presenters
{
    /// <summary>
    /// The tag editor side panel: the tags (parameters) of the selected content and the plan's
    /// tag keys; saves added or changed tags and deletes tags.
    /// </summary>
    public class TagPresenter : SidePanelPresenterBase<MassTagEditorView, TagViewModel>
    {
        private readonly IServiceScopeFactory _serviceScopeFactory;
        private readonly IContentService _contentService;
        private readonly IParameterService _parameterService;
        private readonly IAccountService _accountService;
        private List<IContent> _content = new List<IContent>();

        private ICommandCancellable _saveCommand;
        private ICommandCancellable _deleteCommand;
        private ICommand _editTagsCommand;

        public TagPresenter(IErrorCodeMapService errorCodeMapService, IServiceScopeFactory serviceScopeFactory, IContentService contentService, IParameterService parameterService, IAccountService accountService) : base(errorCodeMapService)
        {
            SidePanelMode = SidePanelMode.TagEditor;
            _serviceScopeFactory = serviceScopeFactory;
            _contentService = contentService;
            _parameterService = parameterService;
            _accountService = accountService;
            OnInitialize();
        }

        public override void RegisterCommands()
        {
            MassTagEditorCommands.SaveCommand.Register(_saveCommand = new CancellableCommandEx<CancellationToken>(OnSave));
            MassTagEditorCommands.DeleteCommand.Register(_deleteCommand = new CancellableCommandEx<CancellationToken, ParameterViewModel>(OnDelete));
            MassTagEditorCommands.EditTagsCommand.Register(_editTagsCommand = new RelayCommand(OnEditTags));
        }

        public override void UnregisterCommands()
        {
            MassTagEditorCommands.SaveCommand.Unregister(_saveCommand);
            MassTagEditorCommands.DeleteCommand.Unregister(_deleteCommand);
            MassTagEditorCommands.EditTagsCommand.Unregister(_editTagsCommand);
        }

        protected override void RegisterEvents()
        {
            EventAggregator.GetEvent<SelectionChange>().TrySubscribe(SelectionChangeHandler, ThreadOption.UIThread);
            EventAggregator.GetEvent<DeselectionChange>().Subscribe(ViewModel.Reset, ThreadOption.UIThread);
        }

        protected override void UnregisterEvents()
        {
            EventAggregator.GetEvent<SelectionChange>().Unsubscribe(SelectionChangeHandler);
            EventAggregator.GetEvent<DeselectionChange>().Unsubscribe(ViewModel.Reset);
        }

        /// <summary>
        /// One selected item shows its tags; several show none, and saving adds the tags to all.
        /// </summary>
        private async void SelectionChangeHandler(ContentSelectionArgs args)
        {
            try
            {
                _content = args?.content?.ToList() ?? new List<IContent>();
                ViewModel.Reset();
                ViewModel.Channel = args?.channel;
                if (ViewModel.Channel == null || _content.Count == 0)
                {
                    return;
                }
                ViewModel.Status = Status.Busy;
                ViewModel.SetParameterDefinitions((await _accountService.GetAllPlanKeysAsync()).ToList());
                if (_content.Count == 1)
                {
                    var parameters = await _parameterService.GetParametersAsync(ViewModel.Channel, _content[0].Id);
                    ViewModel.SetParameters(parameters.Select(p => new ParameterViewModel(p) { OriginalParameter = new Parameter(p) }).ToList());
                }
                ViewModel.LoadParameterTemplate();
            }
            catch (Exception e)
            {
                LOG.Error("Failed to load the tags - ERROR ", e);
            }
            finally
            {
                ViewModel.Status = Status.NotBusy;
            }
        }

        private async Task OnSave(CancellationToken ct)
        {
            if (ViewModel.Channel == null || _content.Count == 0)
            {
                return;
            }
            try
            {
                ViewModel.Status = Status.Busy;
                // A changed tag replaces its original value, so the original is removed first.
                var changed = ViewModel.Parameters.Where(p => p.OriginalParameter != null && (p.OriginalParameter.Key != p.Key || p.OriginalParameter.Value != p.Value)).Select(p => p.OriginalParameter).ToList();
                if (changed.Count > 0)
                {
                    foreach (var content in _content)
                    {
                        await _contentService.RemoveParametersAsync(ViewModel.Channel, content, changed, ct);
                    }
                }
                var parameters = ViewModel.Parameters.Select(p => p.Parameter).Where(p => p != null).ToList();
                await _contentService.AddParametersAsync(ViewModel.Channel, _content, parameters, ct);
                foreach (var saved in ViewModel.Parameters.Where(p => p.Parameter != null))
                {
                    saved.OriginalParameter = new Parameter(saved.Parameter);
                }
                ViewModel.PersistParameterTemplate();
            }
            catch (Exception e)
            {
                LOG.Error("Failed to save the tags - ERROR ", e);
            }
            finally
            {
                ViewModel.Status = Status.NotBusy;
            }
        }

        private async Task OnDelete(CancellationToken ct, ParameterViewModel parameter)
        {
            if (ViewModel.Channel == null || parameter?.Parameter == null)
            {
                return;
            }
            try
            {
                foreach (var content in _content)
                {
                    await _contentService.RemoveParametersAsync(ViewModel.Channel, content, new List<IParameter> { parameter.Parameter }, ct);
                }
                ViewModel.RemoveParameter(parameter.Parameter);
            }
            catch (Exception e)
            {
                LOG.Error("Failed to delete the tag - ERROR ", e);
            }
        }

        /// <summary>
        /// The tag keys are edited in a dialog over the main window.
        /// </summary>
        private void OnEditTags()
        {
            using var scope = _serviceScopeFactory.CreateScope();
            var editor = scope.ServiceProvider.GetRequiredService<TagEditorPresenter>();
            editor.Edit(ViewModel, Application.Current.MainWindow);
        }
    }
}
