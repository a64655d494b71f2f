using Avail.UI.Converters;
using AVAIL.Infrastructure.Interfaces;

namespace Avail.UI.ViewModels
{
    /// <summary>
    /// A membership (member or owner) as the share dialogs list it.
    /// </summary>
    public class MemberTypeViewModel : ViewModelBase
    {
        private readonly EnumToDescriptionConverter _converter = new EnumToDescriptionConverter();

        public MemberTypeViewModel(MemberType memberType)
        {
            MemberType = memberType;
            Name = _converter.GetEnumDescription(memberType);
        }

        public MemberType MemberType { get; }

        public string Name { get; }
    }
}
