/*
 * Entity for one element of a Revit project, mapped with data annotations. Each element points to
 * its owning RevitProject through ProjectId. The copy constructor makes a new entity with a fresh
 * Id.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Avail.RevitPlugin.UI.Interfaces;

namespace Avail.RevitPlugin.UI.Models;

public class RevitElement : IRevitElement
{
    public Guid Id { get; set; }
    public int ElementId { get; set; }
    public string? Name { get; set; }
    public string? UniqueId { get; set; }
    public DateTime DateCreated { get; set; }
    public DateTime DateModified { get; set; }
    public DateTime DateLastViewed { get; set; }
    public string? AvailId { get; set; }
    public string ItemType { get; set; }
    public string Category { get; set; }
    public string? AvailElementId { get; set; }    
    public string OmniclassNumber { get; set; }

    /// <summary>
    /// ForeignKey ties ProjectId to the Project navigation property.
    /// </summary>
    [ForeignKey("Project")]
    public Guid ProjectId { get; set; }
    public RevitProject? Project { get; set; }

    public RevitElement()
    {

    }

    /// <summary>
    /// Gives the copy a new Id and copies most fields. AvailElementId, ProjectId and Project are
    /// not copied, so the caller sets ProjectId, as RevitProject's copy constructor does.
    /// </summary>
    public RevitElement(RevitElement other) : this()
    {
        this.Id = Guid.NewGuid();
        ElementId = other.ElementId;
        Name = other.Name;
        UniqueId = other.UniqueId;
        DateCreated = other.DateCreated;
        DateModified = other.DateModified;
        DateLastViewed = other.DateLastViewed;
        this.Category = other.Category;
        this.AvailId = other.AvailId;
        this.ItemType = other.ItemType;
        this.OmniclassNumber = other.OmniclassNumber;
    }
}
