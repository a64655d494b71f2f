using System;

namespace Avail
{
    /// <summary>
    /// Handles the command line arguments Avail was started with.
    /// </summary>
    internal static class AvailArgumentHandler
    {
        /// <summary>
        /// Parses the startup arguments and passes a launch link on to the registered link handler.
        /// </summary>
        /// <param name="args">The command line arguments.</param>
        public static void Handle(string[] args)
        {
            // StartupArgs sees the whole array before the first argument is tried as a link.
            UI.Helpers.StartupArgs.Parse(args);

            Uri link = null;
            if (args.Length != 0)
            {
                try
                {
                    // Only the first argument is read as a link; a non-URI value leaves link null.
                    link = new Uri(args[0].Trim());
                }
                catch (UriFormatException)
                {
                    Console.WriteLine("Invalid URI.");
                }
            }

            var handler = UI.LinkHandler.GetHandler();
            if (handler != null)
            {
                if (link != null)
                {
                    ApplicationRunningHelper.BringToFront("avail desktop");
                    // A link whose path is only "/" just brings the window forward and is not
                    // passed on.
                    if (link.AbsolutePath != "/")
                    {
                        handler.HandleLink(link.OriginalString);
                    }
                }
            }
            else
            {
                // When no handler exists yet, one is registered and the link is not handled on
                // this run.
                UI.LinkHandler.Register();
            }
        }
    }
}
