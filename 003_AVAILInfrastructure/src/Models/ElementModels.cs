using System.Collections.Generic;

namespace AVAIL.Infrastructure.Models
{
    /// <summary>
    /// A host project as the web service keeps it; ExternalId is the project's id in the host
    /// application named by Application.
    /// </summary>
    public class ProjectDto
    {
        public string Id { get; set; }
        public string ExternalId { get; set; }
        public string Application { get; set; }
        public string Name { get; set; }
    }

    public class ElementDto
    {
        public string Id { get; set; }
        public string ParentId { get; set; }
        public string Name { get; set; }
        public string Entity { get; set; }
    }

    public class ElementInstanceDto
    {
        public string UniqueId { get; set; }
        public string ParentId { get; set; }
        public string ParentName { get; set; }
        public string Name { get; set; }
        public string Room { get; set; }
        public string Level { get; set; }
        public string ItemType { get; set; }
    }

    public class GetProjectsRequest
    {
        public string ExternalId { get; set; }
        public string Application { get; set; }
    }

    public class GetProjectsResponse
    {
        public List<ProjectDto> Value { get; set; } = new List<ProjectDto>();
    }

    public class CreateProjectRequest
    {
        public string ExternalId { get; set; }
        public string Application { get; set; }
        public string Name { get; set; }
    }

    public class AddElementsRequest
    {
        public List<ElementDto> Elements { get; set; } = new List<ElementDto>();
    }

    public class AddElementsResponse
    {
        public List<ElementDto> Elements { get; set; } = new List<ElementDto>();
    }

    public class ReplaceElementsRequest
    {
        public List<ElementDto> Elements { get; set; } = new List<ElementDto>();
    }

    public class ReplaceElementsResponse
    {
        public List<ElementDto> Elements { get; set; } = new List<ElementDto>();
    }

    public class ReplaceInstancesRequest
    {
        public List<ElementInstanceDto> Instances { get; set; } = new List<ElementInstanceDto>();
    }

    public class ReplaceInstancesResponse
    {
        public List<ElementInstanceDto> Instances { get; set; } = new List<ElementInstanceDto>();
    }
}
