// Plain stand-in for the product's web API server, for tests and local runs only.
// The projects the CAD plug-in publishes, with their elements and instances.

using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace AvailWebApi
{
    public sealed partial class AvailWebApiServer
    {
        public const string ProjectsCollection = "projects";
        public const string ProjectElementsCollection = "projectelements";
        public const string ProjectInstancesCollection = "projectinstances";

        private void RegisterElementRoutes()
        {
            _routes.Map("GET", "projects", GetProjects);
            _routes.Map("POST", "projects", CreateProject);
            _routes.Map("PUT", "projects/{id}/elements", ReplaceProjectElements);
            _routes.Map("PUT", "projects/{id}/instances", ReplaceProjectInstances);
        }

        /// <summary>
        /// The projects known by the host application's id for them.
        /// </summary>
        private ApiResponse GetProjects(ApiRequest request)
        {
            var projects = Store.All(ProjectsCollection)
                .Where(p => p.Str("ExternalId") == request.QueryValue("externalId") && p.Str("Application") == request.QueryValue("application"));
            return ApiResponse.Ok(new JObject { ["Value"] = new JArray(projects) });
        }

        private ApiResponse CreateProject(ApiRequest request)
        {
            var project = request.BodyObject;
            if (project == null)
                return ApiResponse.BadRequest("A project is required.");

            project.Set("Id", Guid.NewGuid().ToString());
            Store.Put(ProjectsCollection, project.Str("Id"), project);
            return ApiResponse.Ok(project);
        }

        private ApiResponse ReplaceProjectElements(ApiRequest request)
        {
            return ReplaceProjectItems(request, ProjectElementsCollection, "Elements");
        }

        private ApiResponse ReplaceProjectInstances(ApiRequest request)
        {
            return ReplaceProjectItems(request, ProjectInstancesCollection, "Instances");
        }

        /// <summary>
        /// The list sent replaces the one the project held.
        /// </summary>
        private ApiResponse ReplaceProjectItems(ApiRequest request, string collection, string list)
        {
            var body = request.BodyObject;
            if (Store.Get(ProjectsCollection, request["id"]) == null)
                return ApiResponse.NotFound("Project");
            if (body?.Arr(list) == null)
                return ApiResponse.BadRequest(list + " are required.");

            Store.Put(collection, request["id"], body);
            return ApiResponse.Ok(body);
        }
    }
}
