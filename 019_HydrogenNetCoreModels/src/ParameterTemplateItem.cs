using AVAIL.Infrastructure.Interfaces;

namespace Hydrogen.Net.Core.Models
{
    /// <summary>
    /// Copy returns an independent instance; all fields are value types or strings.
    /// </summary>
    public class ParameterTemplateItem : IParameterTemplateItem
    {
        public string Key { get; set; }

        public int SortOrder { get; set; }

        public bool IsShared { get; set; }

        public IParameterTemplateItem Copy()
        {
            return new ParameterTemplateItem
            {
                Key = this.Key,
                SortOrder = this.SortOrder,
                IsShared = this.IsShared
            };
        }

        /// <summary>
        /// Items are equal by value, so a template equals its copy and one read back from JSON.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as ParameterTemplateItem;
            return other != null && Key == other.Key && SortOrder == other.SortOrder && IsShared == other.IsShared;
        }

        public override int GetHashCode()
        {
            return Key?.GetHashCode() ?? 0;
        }
    }
}
