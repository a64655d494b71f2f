/*
 * Places a Revit family from a file path, running as the handler of the external event that
 * Initialize creates. It reuses a family already in the project whose file name matches; otherwise
 * it loads the file in its own transaction. It then asks Revit to let the user place the family's
 * first symbol. Placement failures show a FailedPlacementView dialog and are logged, while other
 * exceptions become non-fatal error events.
 */
using Autodesk.Revit.UI;
using Common.Logging;
using System;
using System.IO;
using System.Windows;
using AVAIL.UI.Core.Events;
using Hydrogen.Net.Core.Models;
using Autodesk.Revit.DB;
using Avail.RevitPlugin.UI.Views;
using AVAIL.Infrastructure.Events;
using Avail.RevitPlugin.RevitExternalEventHandlers;
using Avail.RevitPlugin.UI.Extensions;

namespace Avail.RevitPlugin.UI.Helpers
{
    public static class FamilyLoader
    {
        public static ExternalEventHandler<string> PlaceFamilyHandler { get; set; }
        public static ExternalEvent PlaceFamilyEvent { get; set; }
        private static readonly ILog LOG = LogManager.GetLogger("Priravio.RevitPlugin.UI");

        public static void Initialize()
        {
            // Both properties stay null until this runs, so it must precede any use of
            // PlaceFamilyEvent.
            PlaceFamilyHandler = new ExternalEventHandler<string>(PlaceFamily);
            PlaceFamilyEvent = ExternalEvent.Create(PlaceFamilyHandler);
        }

        public static void PlaceFamily(UIApplication application, string pathToFile)
        {
            if (string.IsNullOrWhiteSpace(pathToFile))
                return;

            try
            {
                var uiDocument = application.ActiveUIDocument;
                var document = uiDocument.Document;

                // The lookup uses only the file name with extension, so a family already loaded
                // under that name is not reloaded from this path.
                Family family = document.GetExistingFamilyInProjectByFilename(Path.GetFileName(pathToFile));

                if (family is null)
                {
                    using (Transaction transaction = new Transaction(document, "PRIRAVIO Load Family"))
                    {
                        transaction.Start();

                        try
                        {
                            IFamilyLoadOptions revitDb = UIDocument.GetRevitUIFamilyLoadOptions();

                            // The transaction is committed only when Revit reports a successful
                            // load; if LoadFamily throws, the error is logged and the transaction
                            // is disposed unfinished, which rolls it back.
                            if (document.LoadFamily(pathToFile, revitDb, out var loadedFamily))
                            {
                                family = loadedFamily;
                                transaction.Commit();
                            }
                            else
                            {
                                transaction.RollBack();
                            }

                        }
                        catch (Exception ex)
                        {
                            LOG.Error("Unable to load family - ERROR ", ex);
                        }
                    }
                }
                // A failed load ends here with no message to the user, only the log entry.
                if (family is null)
                    return;

                FamilySymbol symbol = family.GetFirstFamilySymbol();
                // A missing symbol, or one that can't be placed, goes to the failure dialog
                // instead of a placement request.
                if (symbol != null && uiDocument.CanPlaceElementType(symbol))
                {
                    try
                    {
                        // Placement is posted as a request for the user to place interactively; it
                        // is not performed here.
                        uiDocument.PostRequestForElementTypePlacement(symbol);
                    }
                    catch (InvalidOperationException invalidOperationException)
                    {
                        LOG.Error("(Project) Invalid family symbol placement - ERROR ", invalidOperationException);
                    }
                    catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                    {
                        //nothing here
                    }
                    catch (Exception ex)
                    {
                        // Any exception other than an invalid operation or a cancellation shows
                        // the modal dialog, which blocks until closed, and is then logged.
                        var modalViewProject = new FailedPlacementView(family.Name);

                        modalViewProject.ShowDialog();

                        LOG.Error("(Project) Unable to prompt family symbol placement - ERROR ", ex);
                    }
                }
                else
                {
                    var modalViewProject = new FailedPlacementView(family.Name);
                    modalViewProject.ShowDialog();
                    LOG.Error("(Project) Unable to place family symbol. Family: " + family.Name);
                }

            }
            catch (Exception ex)
            {
                var errorArgs = new AvailEvents.ErrorEventArgs
                {
                    IsFatal = false,
                    CallStatus = new CallStatus("E0000009", ex.Message)
                };

                // Errors reaching this point are published but not logged, unlike the inner
                // failures.
                EventAggregator.GetEvent<AvailEvents.ErrorEvent>().Publish(errorArgs);
            }
        }
    }
}
