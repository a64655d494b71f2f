/*
 * Wraps either a channel or a palette as one selectable list entry. It copies the item's id and
 * name into shared string properties and tags the entry with AddToType, so the caller can tell
 * whether Channel or Palette holds the source object.
 */
using AVAIL.Infrastructure.Interfaces;
using AVAIL.Infrastructure.Models;

namespace Avail.UI.ViewModels
{
    public class AddContentToItemViewModel : ViewModelBase
    {
        private string _id;
        private string _name;
        private AddToType _type;
        private Palette _palette;
        private IChannel _channel;
        public string Id { get { return _id; } set { Set(ref _id, value); } }
        public string Name { get { return _name; } set { Set(ref _name, value); } }
        public AddToType Type { get { return _type; } set { Set(ref _type, value); } }
        public Palette Palette { get { return _palette; } set { Set(ref _palette, value); } }
        public IChannel Channel { get { return _channel; } set { Set(ref _channel, value); } }

        /// <summary>
        /// With this constructor Type stays at the enum default, Channel, and Channel and Palette
        /// stay null.
        /// </summary>
        public AddContentToItemViewModel()
        {
        }

        public AddContentToItemViewModel(IChannel channel)
        {
            Type = AddToType.Channel;
            // The channel id is turned into a string so that channel and palette entries share one
            // string Id.
            Id = channel.Id.ToString(); 
            Name = channel.Name;
            Channel = channel;
        }

        public AddContentToItemViewModel(Palette palette)
        {
            Type = AddToType.Palette;
            Id = palette.Id;
            Name = palette.Name;
            Palette = palette;
        }

    }

}
