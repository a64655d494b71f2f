namespace Avail.UI.Commands
{
    /// <summary>
    /// Commands of the streams view; StreamMainPresenter registers their handlers.
    /// </summary>
    public static class StreamMainCommands
    {
        public static CompositeCommand StreamServerSelected = new CompositeCommand();

        public static CompositeCommand StreamDefinitionSelected = new CompositeCommand();

        public static CompositeCommand CreateStreamDefinitionCommand = new CompositeCommand();

        public static CompositeCommand EditStreamDefinition = new CompositeCommand();

        public static CompositeCommand DeleteStreamDefinition = new CompositeCommand();

        public static CompositeCommand RescanStreamDefinition = new CompositeCommand();

        public static CompositeCommand SearchCommand = new CompositeCommand();

        public static CompositeCommand ClearSearchCommand = new CompositeCommand();

        public static CompositeCommand IconSliderChangedCommand = new CompositeCommand();
    }
}
