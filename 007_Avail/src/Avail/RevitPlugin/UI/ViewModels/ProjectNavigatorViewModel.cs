/*
 * Keeps one ProjectViewModel per open Revit document and tracks which one is current. Documents
 * are matched by the project id read through AvailRevitSchema.TryGetProjectId, falling back to the
 * document title only when no id is found. Changing CurrentProject hides the outgoing project's
 * instance navigators and shows the incoming one's; AddProject swaps out any entry for the same
 * document and makes the new one current, and each RemoveProject closes, disposes and drops a
 * project.
 */
namespace Avail.RevitPlugin.UI.ViewModels;

using AVAIL.UI.Core.Controls;
using AVAIL.UI.Core.ViewModels;
using Autodesk.Revit.DB;
using Helpers;
using Hydrogen.Net.Services;
using System;
using System.Linq;

public class ProjectNavigatorViewModel : ViewModelBase
{
    private bool _isAvailInstalled = true;
    /// <summary>
    /// Read from the credentials on every get and never stored, so bindings only see a change after
    /// RefreshAuth raises the notification.
    /// </summary>
    public new bool IsAuthenticated => ApplicationContext.LocalCredentials.IsAuthenticated;

    public bool IsAvailInstalled
    {
        get => _isAvailInstalled;
        set => Set(ref _isAvailInstalled, value);
    }

    private bool _isConnecting;
    public bool IsConnecting
    {
        get => _isConnecting;
        set => Set(ref _isConnecting, value);
    }

    private View _currentActiveView = null;

    public View CurrentActiveView
    {
        get => _currentActiveView;
        set => _currentActiveView = value;
    }

    private ProjectViewModel _currentProject = null;
    
    public ProjectViewModel CurrentProject
    {
        get => _currentProject;
        set
        {
            // Hide runs before the field changes and show runs after, so only the new project's
            // navigators stay visible; assigning the same project hides and then shows its
            // navigators again.
            _currentProject?.HideInstanceNavigators();

            Set(ref _currentProject, value);

            _currentProject?.ShowInstanceNavigators();
        }
    }

    private ConcurrentObservableCollection<ProjectViewModel> _activeProjects =
        new();

    public ConcurrentObservableCollection<ProjectViewModel> ActiveProjects
    {
        get => _activeProjects;
        set => _activeProjects = value;
    }

    private LoginViewModel _loginViewModel;

    public LoginViewModel LoginViewModel
    {
        get => _loginViewModel;
        set => Set(ref _loginViewModel, value);
    }

    public ProjectNavigatorViewModel()
    {
        
    }

    public void RefreshAuth()
    {
        NotifyPropertyChanged(nameof(IsAuthenticated));
    }

    public bool TryGetActiveProject(Document document, out ProjectViewModel result)
    {
        result = null;

        // When the document carries a project id, only an id match counts: a document whose id
        // matches no entry returns false even if an entry has the same title.
        if (AvailRevitSchema.TryGetProjectId(document, out var projectId))
        {
            result = _activeProjects.FirstOrDefault(x => x.ProjectId == projectId);
            
            return result != null;
        }
        
        if (_activeProjects.Any(x => x.Name == document.Title))
        {
            result = _activeProjects.FirstOrDefault(x => x.Name == document.Title);
            
            return result != null;
        }

        return false;
    }

    public void AddProject(Document document, ProjectViewModel projectViewModel)
    {
        // Uses the same id-then-title lookup as TryGetActiveProject and removes at most the first
        // matching entry, so adding a document that is already present swaps its entry for the new
        // view model.
        if (AvailRevitSchema.TryGetProjectId(document, out var projectId))
        {
            var item = _activeProjects.FirstOrDefault(x => x.ProjectId == projectId);
            
            if (item != null)
            {
                _activeProjects.Remove(item);
            }
        }
        else if (_activeProjects.Any(x => x.Name == document.Title))
        {
            var item = _activeProjects.FirstOrDefault(x => x.Name == document.Title);
            
            if (item != null)
            {
                _activeProjects.Remove(item);
            }
        }

        _activeProjects.Add(projectViewModel);
        CurrentProject = projectViewModel;
    }

    public bool RemoveProject(Document document)
    {
        var result = false;

        // Navigators are closed and the project is disposed before it leaves the collection; false
        // means no entry matched the document.
        if (TryGetActiveProject(document, out var project))
        {
            project.CloseInstanceNavigators();
            project.Dispose();
            _activeProjects.Remove(project);
            result = true;
        }

        return result;
    }

    public bool RemoveProject(ProjectViewModel projectViewModel)
    {
        var result = false;

        // Membership is checked with Contains on the collection, and the same close, dispose and
        // remove sequence follows.
        if (_activeProjects.Contains(projectViewModel))
        {
            projectViewModel.CloseInstanceNavigators();
            projectViewModel.Dispose();
            _activeProjects.Remove(projectViewModel);
            result = true;
        }

        return result;
    }
}
