/*
 * Combines both event activity interfaces, adding project id, number and name, element name, a
 * custom plugin value and a user-activity flag.
 */
namespace AVAIL.Infrastructure.Interfaces
{
    public interface IPluginEventActivity : IAvailEventActivity, IEventActivity
    {
        string  ProjectUniqueID { get; set; }
        string  ProjectNumber   { get; set; }
        string  ProjectName     { get; set; }
        string  ElementName     { get; set; }
        string  PluginCustom    { get; set; }
        bool    IsUserActivity { get; set; }
    }
}
