using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Avail.UI.ViewModels;
using Avail.UI.Views;
using AVAIL.Infrastructure.Interfaces;

namespace Avail.UI.Presenters
{
    /// <summary>
    /// The dialog that edits the plan's tag keys: keys added in it are added to the plan, keys
    /// removed are deleted from it.
    /// </summary>
    public class TagEditorPresenter : DialogPresenterBase<MassTagNameEditView, TagViewModel>
    {
        private readonly IAccountService _accountService;

        public TagEditorPresenter(IErrorCodeMapService errorCodeMapService, IAccountService accountService) : base(errorCodeMapService)
        {
            _accountService = accountService;
            OnInitialize();
        }

        /// <summary>
        /// Edits the keys of the tag editor's view model; saves them when the dialog is accepted.
        /// </summary>
        public async void Edit(TagViewModel tags, Window owner)
        {
            ViewModel = tags;
            View.DataContext = tags;
            var before = tags.ParameterDefinitions.Select(x => x.Name).ToList();
            if (ShowDialog(owner) != true)
            {
                return;
            }
            try
            {
                var after = tags.ParameterDefinitions.Select(x => x.Name).ToList();
                var added = after.Except(before).ToList();
                var removed = before.Except(after).ToList();
                if (added.Count > 0)
                {
                    await _accountService.AddKeyToPlanAsync(added);
                }
                if (removed.Count > 0)
                {
                    await _accountService.DeleteKeyFromPlanAsync(removed);
                }
            }
            catch (Exception e)
            {
                LOG.Error("Failed to save the tag keys - ERROR ", e);
            }
        }
    }
}
