/*
 * Helpers that the content-mode presenter uses for its source Revit document and file paths.
 * ResetDocument keeps the cached _fromDocument while it is valid, otherwise reuses a matching open
 * document or opens ViewModel.Filepath. FindUpgradedFile and GetTempOrCurrentFilepath choose
 * between an upgraded temp copy and the original path. SetBusy and SetNotBusy flip the plugin-wide
 * loading flag and the view model's busy flag together.
 */
using Avail.Plugin.Infrastructure;
using Avail.RevitPlugin.UI.Constants;
using Avail.RevitPlugin.UI.Exceptions;
using Avail.RevitPlugin.UI.Helpers;
using Avail.RevitPlugin.UI.Pages;
using Avail.RevitPlugin.UI.Requests;
using Avail.RevitPlugin.UI.Utils;
using Avail.RevitPlugin.UI.ViewModels;
using Avail.RevitPlugin.UI.Views;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using Common.Logging;
using System;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Windows.Threading;
using static Avail.RevitPlugin.UI.Enums.ApplicationEnums;
using FileInfo = System.IO.FileInfo;
using Avail.RevitPlugin.UI.Enums;
using AVAIL.UI.Core.Factories;
using AVAIL.UI.Core.Enums;
using Avail.RevitPlugin.UI.Dialogs;
using AVAIL.UI.Core.Helpers;
using AVAIL.UI.Core.ViewModels;

namespace Avail.RevitPlugin.UI.Presenters
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public partial class ContentModePresenter : PresenterBase<ContentModeView, ContentModeViewModel>
    {
        private void ResetDocument(UIApplication application)
        {
            try
            {
                // A cached document that is still valid is kept; only a null or invalidated one is
                // replaced.
                if (_fromDocument != null && _fromDocument.IsValidObject)
                {
                    return;
                }

                var doc = FindOpenDocumentByName(application, ViewModel.FileType, ViewModel.Filepath);
                if (doc != null)
                {
                    _fromDocument = doc;
                    // Filepath is overwritten with the open document's PathName, so later path
                    // lookups use the document Revit actually holds.
                    ViewModel.Filepath = doc.PathName;
                }
                else
                {
                    _fromDocument = application.Application.OpenDocumentFile(ViewModel.Filepath);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so _fromDocument keeps whatever value it had
                // before the failure.
                LOG.Error("Failed to Reset Document " + ViewModel.Filepath + ". - ERROR ", ex);
            }
        }

        /// <summary>
        /// Find the Upgraded File
        /// </summary>
        private string FindUpgradedFile(string avaid, string fullPathName)
        {
            var fullName = Path.GetFileName(fullPathName);
            var path = RevitApp.CreateTempUpgradePath(avaid, fullName, false);
            // Returns null rather than the computed path when no upgraded copy exists there.
            return File.Exists(path) ? path : null;
        }

        private bool IsLessThanMaxUpgradeSize(long length)
        {
            var fileSize = ByteSize.FromBytes(length);
            // The comparison is strict, so a file of exactly 100 MB is not under the limit.
            return fileSize < ByteSize.FromMegaBytes(100);
        }

        /// <summary>
        /// Returns the upgraded version, or the current one if none exists
        /// </summary>
        private string GetTempOrCurrentFilepath()
        {
            var result = FindUpgradedFile(ViewModel.ContentDto.Avaid, ViewModel.Filepath);
            // File.Exists returns false for null, so a missing upgrade falls back to
            // ViewModel.Filepath.
            return File.Exists(result) ? result : ViewModel.Filepath;
        }

        private void SetBusy()
        {
            // Both flags are set here and cleared in SetNotBusy, so the two states stay in step.
            RevitApp.IsLoadingFromAvail = true;
            ViewModel.IsBusy = true;
        }

        private void SetNotBusy()
        {
            RevitApp.IsLoadingFromAvail = false;
            ViewModel.IsBusy = false;
        }
    }
}
