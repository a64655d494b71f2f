/*
 * Hooks the plugin into the host at startup: the constructor keeps the registration service in a
 * static field, and Initialize starts the Application, then registers one drag handler and one
 * download handler for both the ".rpc" and ".RPC" extensions.
 */
using Autodesk.Revit.UI;
using Avail.Plugin;

namespace RenveLia
{
    /// <summary>
    /// Primary plugin entry point
    /// </summary>
    public class ModuleEntry : IAddinInitializer, IModule
    {
        private static Application app;
        private static IAddinRegisterService _addinService;

        /// <summary>
        /// Handler for IPluginModule
        /// </summary>
        public string Publisher => "ArchVision";

        /// <summary>
        /// Constructor
        /// </summary>
        public ModuleEntry(IAddinRegisterService addinService)
        {
            _addinService = addinService;
        }

        /// <summary>
        /// Initializes module upon Revit startup.
        /// </summary>
        public void Initialize()
        {
            app = new Application();

            app.OnStartup();

            // Drag raises this external event, which runs the render-appearance update command,
            // when a dragged RPC is missing from the selection table.
            var dragHandler = new DragHandler(ExternalEvent.Create(new RevitCommands.UpdateRenderAppearenceCommand()));

            _addinService.Register(dragHandler, ".rpc");

            _addinService.Register(dragHandler, ".RPC");

            var downloadHandler = new DownloadHandler();

            _addinService.Register(downloadHandler, ".rpc");

            _addinService.Register(downloadHandler, ".RPC");
        }
    }
}
