/*
 * Keeps the Revit document behind the content-mode presenter usable, and works out where a content
 * file should be read from. A previously upgraded copy in the temp upgrade folder is preferred
 * over the original path. Busy state is switched in pairs, on both the shared RevitApp flag and
 * the view model.
 */
using System;
using System.IO;
using AVAIL.UI.Core.Helpers;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Avail.RevitPlugin.UI.Helpers;
using Avail.RevitPlugin.UI.Views;
using Avail.RevitPlugin.UI.ViewModels;
using Document = Autodesk.Revit.DB.Document;
using ByteSizeLib;

namespace Avail.RevitPlugin.UI.Presenters
{
    public partial class ContentModePresenter : PresenterBase<ContentModeView, ContentModeViewModel>
    {
        private void ResetDocument(UIApplication application)
        {
            
            try
            {
                // A document that is already held is kept for as long as Revit still reports it as
                // valid; only a closed or invalidated one is looked up again.
                if (this._fromDocument != null && _fromDocument.IsValidObject)
                    return;
            
                // A document Revit already has open is reused instead of being opened a second
                // time, and the view model path is then synced to that document's actual path.
                var doc = FindOpenDocumentByName(application, ViewModel.FileType, ViewModel.Filepath);
                if (doc != null)
                {
                    _fromDocument = doc;
                    ViewModel.Filepath = doc.PathName;
                    return;
                }

                _fromDocument = application.Application.OpenDocumentFile(ViewModel.Filepath);
            }
            catch (Exception e)
            {
                // Failures are logged and swallowed, so _fromDocument keeps whatever value it had
                // before.
                LOG.Error($"Failed to Reset Document {ViewModel.Filepath}. - ERROR ", e);
            }
        }

        private string FindUpgradedFile(string avaid, string fullPathName)
        {
            var fileName = Path.GetFileName(fullPathName);
            var tempFilename = RevitApp.CreateTempUpgradePath(avaid, fileName);
            if (!File.Exists(tempFilename))
            {
                return null;
            }

            return tempFilename;
        }
        private bool IsLessThanMaxUpgradeSize(long length)
        {
            // The comparison is strict, so a file of exactly 100 MB is not under the limit.
            return ByteSize.FromBytes(length) <  ByteSize.FromMegaBytes(100);
        }

        private string GetTempOrCurrentFilepath()
        {
            var filepath = FindUpgradedFile(ViewModel.ContentDto.Avaid, ViewModel.Filepath);

            // File.Exists returns false for null, which covers the case where FindUpgradedFile
            // found no upgraded copy.
            if (!File.Exists(filepath))
            {
                return ViewModel.Filepath;
            }

            return filepath;
        }

        private void SetBusy()
        {
            // This must be undone by SetNotBusy; nothing here clears the flags automatically.
            Helpers.RevitApp.IsLoadingFromAvail = true;
            ViewModel.IsBusy = true;
        }

        private void SetNotBusy()
        {
            Helpers.RevitApp.IsLoadingFromAvail = false;
            ViewModel.IsBusy = false;
        }
    }
}
