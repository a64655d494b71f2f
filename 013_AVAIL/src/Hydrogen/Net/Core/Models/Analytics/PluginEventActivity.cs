using AVAIL.Infrastructure.Analytics.Enums;
using AVAIL.Infrastructure.Interfaces;
using Newtonsoft.Json;

namespace Hydrogen.Net.Core.Models.Analytics
{
    /// <summary>
    /// Revit plugin event. It adds project, element and a free custom value to the AVAIL
    /// dimensions.
    /// </summary>
    public class PluginEventActivity : AvailEventActivity, IPluginEventActivity
    {
        private string mProjectUniqueID;
        private string mProjectNumber;
        private string mProjectName;
        private string mElementName;
        private string mPluginCustom;
        private bool mIsUserActivity;

        public string ProjectUniqueID
        {
            get { return this.mProjectUniqueID; }
            set { this.mProjectUniqueID = value; }
        }

        /// <summary>
        /// Gets or sets the project number.
        /// </summary>
        /// <value>
        /// The project number.
        /// </value>
        public string ProjectNumber
        {
            get { return this.mProjectNumber; }
            set { this.mProjectNumber = value; }
        }

        /// <summary>
        /// Gets or sets the name of the project.
        /// </summary>
        /// <value>
        /// The name of the project.
        /// </value>
        public string ProjectName
        {
            get { return this.mProjectName; }
            set { this.mProjectName = value; }
        }

        /// <summary>
        /// Gets or sets the name of the element.
        /// </summary>
        /// <value>
        /// The name of the element.
        /// </value>
        public string ElementName
        {
            get { return this.mElementName; }
            set { this.mElementName = value; }
        }

        public string PluginCustom
        {
            get { return this.mPluginCustom; }
            set { this.mPluginCustom = value; }
        }

        public bool IsUserActivity
        {
            get => mIsUserActivity;
            set => mIsUserActivity = value;
        }

        #region Constructors
        /// <summary>
        /// Copy constructor. Source mode, user, account, project fields and IsUserActivity are
        /// copied. Channel, Content, Parameter and NewParameter are not, and SourceApplication is
        /// reset rather than copied. A null activity throws before the body runs.
        /// </summary>
        public PluginEventActivity(PluginEventActivity activity) : base(activity.Action, activity.Category, activity.Label, activity.Value)
        {
            SourceApplication = "AVAIL for Revit";
            SourceMode = activity.SourceMode;

            UserID = activity.UserID;
            AccountID = activity.AccountID;

            ProjectUniqueID = activity.ProjectUniqueID;
            ProjectName = activity.ProjectName;
            ProjectNumber = activity.ProjectNumber;
            ElementName = activity.ElementName;
            PluginCustom = activity.PluginCustom;

            IsUserActivity = activity.IsUserActivity;
        }

        /// <summary>
        /// Newtonsoft.Json uses this constructor when deserializing and matches JSON properties to
        /// parameters by name. The remaining properties are set afterwards through their setters.
        /// </summary>
        [JsonConstructor]
        public PluginEventActivity(string action, string category, string label = null, int? value = 1, bool isUserActivity = false)
            : base(action, category, label, value)
        {
            // Runs after the AvailEventActivity constructor, so it replaces "AVAIL".
            SourceApplication = "AVAIL for Revit";

            IsUserActivity = isUserActivity;
        }
        #endregion

        /// <summary>
        /// Each field below is written only when non-empty. Otherwise its slot keeps the "-"
        /// placeholder or an earlier value.
        /// </summary>
        public override void SetCustomDimensions()
        {
            base.SetCustomDimensions();

            // No point in logging them if not being used
            if (!string.IsNullOrEmpty(ProjectUniqueID))
            {
                SetCustomDimension(Dimension.PluginUniqueID, ProjectUniqueID);
            }

            // No point in logging them if not being used
            if (!string.IsNullOrEmpty(ProjectNumber))
            {
                SetCustomDimension(Dimension.PluginProjectNumber, ProjectNumber);
            }

            // No point in logging them if not being used
            if (!string.IsNullOrEmpty(ProjectName))
            {
                SetCustomDimension(Dimension.PluginProjectName, ProjectName);
            }

            // No point in logging them if not being used
            if (!string.IsNullOrEmpty(ElementName))
            {
                SetCustomDimension(Dimension.PluginElementName, ElementName);
            }

            // No point in logging them if not being used
            if (!string.IsNullOrEmpty(PluginCustom))
            {
                // Custom4 also receives NewParameter's value in the base call above; this write
                // comes after it.
                SetCustomDimension(Dimension.Custom4, PluginCustom);
            }
        }
    }
}
