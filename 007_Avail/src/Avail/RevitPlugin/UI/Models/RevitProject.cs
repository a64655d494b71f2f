/*
 * Entity for a Revit project and its elements. The copy constructor builds a new project under a
 * given id. Every element is copied with a fresh id and pointed at the new project.
 */
using System;
using System.Collections.Generic;

using Avail.RevitPlugin.UI.Helpers;
using Avail.RevitPlugin.UI.Interfaces;
using Autodesk.Revit.DB;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Avail.RevitPlugin.UI.Models;

public class RevitProject : IRevitProject
{
    public Guid Id { get; set; }
    public string? Filepath {get; set;}
    public string Name { get; set; }
    public string? ProjectNumber { get; set; }
    public string? UniqueId { get; set; }
    public DateTime DateCreated { get; set; }
    public DateTime DateModified { get; set; }
    public DateTime DateLastSaved { get; set; }
    public string? AvailId { get; set; }
    public string? AvailProjectId { get; set; }
    /// <summary>
    /// Computed on each read from RevitApp.RevitVersion with a "Revit" prefix, never stored in the
    /// object.
    /// </summary>
    public string Version { get => $"Revit{RevitApp.RevitVersion}"; }
    /// <summary>
    /// Starts empty, so the copy constructor can add to it straight away.
    /// </summary>
    public List<RevitElement> Elements { get; set; } = new();

    public RevitProject( )
    {

    }

    /// <summary>
    /// AvailProjectId is not copied. Each element copy gets its own new Id, and ProjectId is set to
    /// projectId so the copies belong to this project.
    /// </summary>
    public RevitProject(Guid projectId, RevitProject other) : this()
    {
        this.Id = projectId;
        Filepath = other.Filepath;
        Name = other.Name;
        UniqueId = other.UniqueId;
        ProjectNumber = other.ProjectNumber;
        DateCreated = other.DateCreated;
        DateModified = other.DateModified;
        DateLastSaved = other.DateLastSaved;
        AvailId = other.AvailId;

        foreach ( var el in other.Elements )
        {
            RevitElement newElement = new RevitElement(el);
            newElement.ProjectId = this.Id;
            Elements.Add(newElement);
        }
    }
}
