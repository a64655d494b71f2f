/*
 * Extension helpers for Revit. One copies the open document set into a list. The other resolves a
 * Windows shortcut file to its target path through the Shell COM automation object.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.IO;
using Autodesk.Revit.UI;
using Document = Autodesk.Revit.DB.Document;

namespace Avail.RevitPlugin.UI.Helpers
{
    public static class RevitHelper
    {
        public static List<Document> GetAllOpenDocuments(this UIApplication application)
        {
            List<Document> documents = new List<Document>();

            // The DocumentSet is not generic, so the foreach casts each item to Document.
            var uiDocuments = application.Application.Documents;

            foreach (Document document in uiDocuments)
            {
                documents.Add(document);
            }
            return documents;
        }

        public static string GetShortcutTargetFile(string shortcutFilename)
        {
            string pathOnly = Path.GetDirectoryName(shortcutFilename);
            string filenameOnly = Path.GetFileName(shortcutFilename);

            // The Shell.Application COM object is created from its ProgID and used through dynamic
            // late binding, so member errors surface only at run time.
            dynamic shell = System.Activator.CreateInstance(System.Type.GetTypeFromProgID("Shell.Application"));

            var nameSpace = shell.NameSpace(pathOnly);
            if (nameSpace != null)
            {
                dynamic folderitem = nameSpace.ParseName(filenameOnly);

                if (folderitem != null)
                {
                    dynamic link = folderitem.GetLink;
                    // The link's Path is the shortcut's target, not the path of the .lnk file
                    // itself.
                    return link.Path;
                }
            }
            
            // Returned when the folder or the file name cannot be resolved by the shell.
            return string.Empty;
        }
    }
}
