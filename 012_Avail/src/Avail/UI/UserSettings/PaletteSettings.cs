/*
 * Holds the palette's creator filter text and its sort choice, which defaults to Name ascending.
 */
namespace Avail.UI.UserSettings
{
    public class PaletteSettings
    {
        public string CreatorDescription { get; set; }
        public SortSettings SortSettings { get; set; }

        public PaletteSettings()
        {
            SortSettings = new SortSettings();
            CreatorDescription = "Created by anyone";
        }
    }
}
