/*
 * Drives the side panel's content properties view. A selection of exactly one item loads that item
 * into the view model, and the copy, save, thumbnail edit, thumbnail removal and drag-and-drop
 * commands become content updates. Each async command wrapper sets busy, runs its worker, logs any
 * exception and clears busy in a finally block. The thumbnail workers only stage a path in
 * ViewModel.ThumbnailImagePath and then call SaveContent. SaveContent sends a patch, re-fetches
 * the content, refreshes the view model and publishes an Updated event. The thumbnail wrappers
 * then reset that path to null so a later save does not resend the image.
 */
using Avail.UI.Commands;
using Avail.UI.ViewModels;
using Avail.UI.Views.SidePanelViews;
using AVAIL.Infrastructure.Events;
using AVAIL.Infrastructure.Interfaces;
using AVAIL.Infrastructure.Models;
using AVAIL.Infrastructure.Models.Requests;
using Hydrogen.Net.Core.Events;
using static Hydrogen.Net.Core.Events.ContentEvents;
using static Hydrogen.Net.Core.Events.SidePanelEvents;
using Hydrogen.Net.Core.Models.Analytics;
using Hydrogen.Net.Services;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Avail.UI.Presenters
{
    internal class ContentDetailsPresenter : SidePanelPresenterBase<ContentDetailsView, ContentDetailsViewModel>
    {
        private IContentService ContentService { get; set; }

        /// <summary>
        /// Hold the exact command instances created in RegisterCommands so UnregisterCommands can
        /// hand the same objects back; they stay null until registration runs.
        /// </summary>
        private ICommand _onCopyToClipboard;
        private ICommand _saveContentCommand;
        private ICommand _editThumbnailCommand;
        private ICommand _removeThumbnailCommand;
        private ICommand _previewDropCommand;

        public ContentDetailsPresenter(IErrorCodeMapService errorCodeMapService, IContentService contentService) : base(errorCodeMapService)
        {
            SidePanelMode = SidePanelMode.Properties;
            ContentService = contentService;
            OnInitialize();
        }

        public override void OnInitialize()
        {
            base.OnInitialize();
        }

        public override void RegisterCommands()
        {
            ContentDetailsCommands.CopyToClipboardCommand.Register(_onCopyToClipboard = new CommandBase<string>(OnCopyToClipboard));
            // The CancellationToken each async handler receives comes from the
            // CancellableCommandEx wrapper that invokes it.
            ContentDetailsCommands.SaveContentCommand.Register(_saveContentCommand = new CancellableCommandEx<CancellationToken>(OnSaveContent));
            ContentDetailsCommands.EditThumbnailCommand.Register(_editThumbnailCommand = new CancellableCommandEx<CancellationToken>(OnEditThumbnail));
            ContentDetailsCommands.RemoveThumbnailCommand.Register(_removeThumbnailCommand = new CancellableCommandEx<CancellationToken>(OnRemoveThumbnail));
            // The drop command's wrapper also forwards the DragEventArgs as the handler's second
            // argument.
            ContentDetailsCommands.PreviewDropCommand.Register(_previewDropCommand = new CancellableCommandEx<CancellationToken, DragEventArgs>(OnPreviewDrop));
        }

        //Invoked to unregister all the commands. This commands would not work after calling this function.
        //Should be called after all the registrations are completed.
        public override void UnregisterCommands()
        {
            ContentDetailsCommands.CopyToClipboardCommand.Unregister(_onCopyToClipboard);
            ContentDetailsCommands.SaveContentCommand.Unregister(_saveContentCommand);
            ContentDetailsCommands.EditThumbnailCommand.Unregister(_editThumbnailCommand);
            ContentDetailsCommands.RemoveThumbnailCommand.Unregister(_removeThumbnailCommand);
            ContentDetailsCommands.PreviewDropCommand.Unregister(_previewDropCommand);
        }

        protected override void RegisterEvents()
        {
            EventAggregator.GetEvent<SelectionChange>().TrySubscribe(SelectionChangeHandler);
        }

        protected override void UnregisterEvents()
        {
            EventAggregator.GetEvent<SelectionChange>().Unsubscribe(SelectionChangeHandler);
        }

        /// <summary>
        /// Only a selection of exactly one item is loaded; an empty or multi-item selection leaves
        /// the view model unchanged. View.Reset runs after SetContent, against the new content.
        /// Exceptions are logged, not rethrown.
        /// </summary>
        private void SelectionChangeHandler(ContentSelectionArgs obj)
        {
            try
            {
                var content = obj.content;
                if (content.Count() == 1)
                {
                    ViewModel.SetContent(content.ElementAt(0));
                    View.Reset();
                }
            }
            catch (Exception exception)
            {
                LOG.Error(exception);
            }
        }

        /// <summary>
        /// Clipboard failures are logged and swallowed; because the animation follows
        /// SetDataObject, it only plays after a successful copy.
        /// </summary>
        private void OnCopyToClipboard(string clipboardValue)
        {
            try
            {
                CopyToClipboard(clipboardValue);
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
        }

        private void CopyToClipboard(string clipboardValue)
        {
            Clipboard.SetDataObject(clipboardValue);

            View.BeginClipboardAnimation();
        }

        private async Task OnRemoveThumbnail(CancellationToken ct)
        {
            try
            {
                SetBusy();
                await RemoveThumbnail(ct);
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
            finally
            {
                // Cleared even after a failure, because SaveContent treats any non-null path as a
                // pending thumbnail change; leaving it set would resend or re-remove the image on
                // the next title save.
                ViewModel.ThumbnailImagePath = null;
                SetNotBusy();
            }
        }

        private async Task RemoveThumbnail(CancellationToken ct)
        {
            // An empty string, not null, marks removal: SaveContent still adds a preview patch,
            // and ConvertedThumbnail turns an empty path into empty Base64 values for both sizes.
            ViewModel.ThumbnailImagePath = string.Empty;
            await SaveContent(ct);
        }

        private async Task OnEditThumbnail(CancellationToken ct)
        {
            try
            {
                SetBusy();
                await EditThumbnail(ct);
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
            finally
            {
                ViewModel.ThumbnailImagePath = null;
                SetNotBusy();
            }
        }

        private async Task EditThumbnail(CancellationToken ct)
        {
            var openFileDialog = new OpenFileDialog
            {
                Title = "Select an Image",
                Filter = "All supported graphics|*.jpg;*.jpeg;*.png|" +
                         "JPEG (*.jpg;*.jpeg)|*.jpg;*.jpeg|" +
                         "Portable Network Graphic (*.png)|*.png"
            };

            // ShowDialog returns a nullable bool; cancelling or closing yields false or null, and
            // nothing is copied or saved.
            if (openFileDialog.ShowDialog() == true)
            {
                string temporaryDirectory = Path.GetTempPath();
                // A GUID name that keeps the chosen file's extension, e.g. photo.png becomes
                // <guid>.png in the temp folder. Repeated picks never collide, and the _large
                // sibling that ConvertedThumbnail writes lands beside this copy, not beside the
                // user's file.
                string filename = $"{Guid.NewGuid()}{Path.GetExtension(openFileDialog.FileName)}";
                string destinationFolder = Path.Combine(temporaryDirectory, filename);
                File.Copy(openFileDialog.FileName, destinationFolder, overwrite: true);

                ViewModel.ThumbnailImagePath = destinationFolder;
                await SaveContent(ct);
            }
        }

        private async Task OnPreviewDrop(CancellationToken ct, DragEventArgs args)
        {
            try
            {
                SetBusy();
                await PreviewDrop(ct, args);
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
            finally
            {
                ViewModel.ThumbnailImagePath = null;
                SetNotBusy();
            }
        }

        private async Task PreviewDrop(CancellationToken ct, DragEventArgs args)
        {
            var data = args.Data as DataObject;
            string filepath = string.Empty;
            // A file drop takes priority over text, and only the first dropped file is considered,
            // provided ImageUtilities accepts its path.
            if (data.ContainsFileDropList())
            {
                List<string> dataFiles = data.GetFileDropList().Cast<string>().ToList();
                if (dataFiles != null && ImageUtilities.IsFileImagePath(dataFiles[0]))
                {
                    string temporaryDirectory = Path.GetTempPath();
                    string filename = $"{Guid.NewGuid()}{Path.GetExtension(dataFiles[0])}";

                    string destinationFolder = Path.Combine(temporaryDirectory, filename);
                    // The dropped file is resized to a height of 512 and saved under a GUID name
                    // in the temp folder, keeping the original extension.
                    new ImageResizing(dataFiles[0]).Resize(height: 512).Save(destinationFolder);

                    filepath = destinationFolder;
                }
            }
            else if (data.ContainsText())
            {
                // Dropped text is treated as an image URL and loaded through a Uri; the saved copy
                // always gets a .png extension whatever the source format.
                var draggedUrl = data.GetText();
                if (!string.IsNullOrEmpty(draggedUrl) && ImageUtilities.IsValidImageType(draggedUrl))
                {
                    string temporaryDirectory = Path.GetTempPath();
                    string destinationFolder = Path.Combine(temporaryDirectory, $"{Guid.NewGuid()}.png");
                    new ImageResizing(new Uri(draggedUrl)).Resize(height: 512).Save(destinationFolder);

                    filepath = destinationFolder;
                }
            }

            // filepath stays empty when the drop held no usable image, so nothing is staged and no
            // request is sent.
            if (!string.IsNullOrEmpty(filepath))
            {
                ViewModel.ThumbnailImagePath = filepath;
                await SaveContent();
            }
        }

        /// <summary>
        /// Unlike the thumbnail wrappers, this wrapper leaves ThumbnailImagePath as it is.
        /// </summary>
        private async Task OnSaveContent(CancellationToken ct = default(CancellationToken))
        {
            try
            {
                SetBusy();
                await SaveContent(ct);
            }
            catch (Exception ex)
            {
                LOG.Error(ex);
            }
            finally
            {
                SetNotBusy();
            }
        }

        /// <summary>
        /// Builds a patch containing only the fields that changed: the display title, and the
        /// thumbnail when a path is pending (an empty path removes it). With neither, no request
        /// is sent.
        /// </summary>
        private async Task SaveContent(CancellationToken ct = default(CancellationToken))
        {
            var contentChanged = false;

            // Checked once, before any request is built; a cancelled token throws here, and the
            // wrapper logs it.
            ct.ThrowIfCancellationRequested();

            var contentRequest = new ContentUpdateRequest(ViewModel.Content.Id);
            // The title patch is sent whenever the edited title differs from the loaded one, even
            // if it is empty. After an empty title is sent, the field is refilled from
            // Content.Title.
            if (ViewModel.Content.DisplayTitle != ViewModel.DisplayTitle) // Display title
            {
                contentRequest.AddPatch(new ContentDisplayTitleJsonPatchDocument(OperationType.Replace, this.ViewModel.DisplayTitle));
                contentChanged = true;
                if (string.IsNullOrEmpty(ViewModel.DisplayTitle))
                    ViewModel.DisplayTitle = ViewModel.Content.Title;
            }

            // Null means no pending thumbnail change. Any other value, including the empty removal
            // marker, adds a preview patch.
            if (ViewModel.ThumbnailImagePath != null) // Thumbnail
            {
                // Both sizes come from one path: SmallPreview gets the file's bytes unchanged
                // (ThumbnailType.Full), and LargePreview gets a copy resized to height 512.
                contentRequest.AddPatch(new ContentPreviewJsonPatchDocument(OperationType.Replace, new ContentPreviewJsonPatch
                {
                    SmallPreview = new AVAIL.Infrastructure.Models.Requests.Image { Value = ConvertedThumbnail(ViewModel.ThumbnailImagePath, ThumbnailType.Full) },
                    LargePreview = new AVAIL.Infrastructure.Models.Requests.Image { Value = ConvertedThumbnail(ViewModel.ThumbnailImagePath, ThumbnailType.LargePreview) }
                }));
                contentChanged = true;
            }

            if (contentChanged)
            {
                // The update is followed by a re-fetch, so the view model and the published
                // Updated event carry the service's copy of the content rather than the local
                // edits.
                await this.ContentService.UpdateContentAsync(contentRequest, ct);
                var contentResponse = await this.ContentService.GetAsync(ViewModel.Content.Id, ct);
                ViewModel.SetContent(contentResponse);

                EventAggregator.GetEvent<Hydrogen.Net.Core.Events.ContentEvents.Updated>()
                    .Publish(new ContentUpdatedArgs() { Content = this.ViewModel.Content });
            }
        }

        /// <summary>
        /// Returns the Base64 text of the image at filePath, or an empty string for an empty path,
        /// which is the thumbnail removal case.
        /// </summary>
        private static string ConvertedThumbnail(string filePath, ThumbnailType thumbnailType)
        {
            var base64String = string.Empty;

            if (filePath == string.Empty)
                return base64String;

            if (thumbnailType == ThumbnailType.Full)
            {
                base64String = Convert.ToBase64String(File.ReadAllBytes(filePath));
            }
            else
            {
                // Path.ChangeExtension prefixes a period to an extension that lacks one, so
                // <temp>\abc.png gives <temp>\abc._large.png; the resized copy is written there
                // and then read back.
                var largeExtention = $"_large{Path.GetExtension(filePath)}";
                var largeSizeFilePath = Path.ChangeExtension(filePath, largeExtention);
                new ImageResizing(filePath).Resize(height:512).Save(largeSizeFilePath);
                base64String = Convert.ToBase64String(File.ReadAllBytes(largeSizeFilePath));
            }
            return base64String;
        }



        /// <summary>
        /// Returns early when already busy, so a nested call keeps the first isLoading value.
        /// InvalidateRequerySuggested asks WPF to re-evaluate command CanExecute states right away.
        /// </summary>
        public void SetBusy(bool isLoading = false)
        {
            if (ViewModel.IsBusy)
                return;

            ViewModel.IsBusy = true;
            ViewModel.IsLoading = isLoading;
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// The flags are cleared through View.Dispatcher.Invoke at Render priority, so the change
        /// runs on the view's thread even when called after an await resumed elsewhere. Invoke
        /// blocks the caller until the change has run.
        /// </summary>
        public void SetNotBusy()
        {
            if (!ViewModel.IsBusy)
                return;

            View.Dispatcher.Invoke(() =>
            {
                ViewModel.IsBusy = false;
                ViewModel.IsLoading = false;
            }, DispatcherPriority.Render);
        }
    }
}
