/*
 * Presents a share permission by its display name and a fixed description, and turns the name back
 * into the enum value on request.
 */
using Avail.UI.Converters;
using AVAIL.Infrastructure.Interfaces;

namespace Avail.UI.ViewModels
{
    public class PermissionViewModel : ViewModelBase
    {
        public string Name
        {
            get => _name;
            set => Set(ref _name, value);
        }

        public string Description
        {
            get => _description;
            set => Set(ref _description, value);
        }

        /// <summary>
        /// Recomputed on every read by parsing Name through the converter, so it follows any change
        /// made to Name.
        /// </summary>
        public SharePermissions PermissionEnum => ParsePermission(_name);

        private readonly EnumToDescriptionConverter _converter = new EnumToDescriptionConverter();
        private const string EDITOR_DESCRIPTION = "Users can edit, delete, comment, and add content to this Channel";
        private const string VIEWER_DESCRIPTION = "Users can view and comment in this Channel";
        private string _name = string.Empty;
        private string _description = string.Empty;
        /// <summary>
        /// Only Viewer and Editor get a description; any other value leaves Description empty. Name
        /// comes from the converter's description of the enum, which PermissionEnum parses back.
        /// </summary>
        public PermissionViewModel(SharePermissions permission)
        {
            switch (permission)
            {
                case SharePermissions.Viewer:
                    Description = VIEWER_DESCRIPTION;
                    break;
                case SharePermissions.Editor:
                    Description = EDITOR_DESCRIPTION;
                    break;
            }
            Name = _converter.GetEnumDescription(permission);
        }

        private SharePermissions ParsePermission(string permValue)
        {
            return _converter.GetEnumValueFromDescription<SharePermissions>(permValue);
        }
    }
}
