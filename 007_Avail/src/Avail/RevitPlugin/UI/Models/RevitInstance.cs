/*
 * Plain data holder describing a placed element by its unique id, parent, room, level, name and
 * item type.
 */
namespace Avail.RevitPlugin.UI.Models;

public class RevitInstance
{
    public string? UniqueId { get; set; }
    public string? ParentId { get; set; }
    public string? Room { get; set; }
    public string? Level { get; set; }
    public string? ParentName { get; set; }
    public string? Name { get; set; }
    public string? ItemType { get; set; }
}
