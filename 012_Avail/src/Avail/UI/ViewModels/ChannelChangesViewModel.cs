/*
 * Turns one change record into display values: who made the change, when it happened in local
 * time, which content it touched, and an operation label with a matching hex color. The record's
 * operation string picks one of three label and color pairs, and any value other than "Add" or
 * "Remove" is shown as Modified.
 */
using AVAIL.Infrastructure.Models;
using System;

namespace Avail.UI.ViewModels
{
    public class ChannelChangesViewModel : ViewModelBase
    {
        #region Private Members

        private string _user = string.Empty;
        private DateTime _date;
        private string _contentName = string.Empty;
        private string _operation = string.Empty;
        private string _operationColor = string.Empty;
        private Guid _contentId;
        private const string ADDED = "Added";
        private const string REMOVED = "Removed";
        private const string MODIFIED = "Modified";
        private const string ADDED_COLOR = "#5596e6";
        private const string REMOVE_COLOR = "#EB5757";
        private const string MODIFY_COLOR = "#F8B94E";

        #endregion

        #region Constructors

        public ChannelChangesViewModel() { }

        /// <summary>
        /// Fields are written directly instead of through the properties, so no change
        /// notifications are raised during construction.
        /// </summary>
        public ChannelChangesViewModel(ChangeItem item) : this()
        {
            _user = item.user;
            // Converted to local time for display; how ToLocalTime treats the value depends on the
            // stored DateTime's Kind.
            _date = item.date.ToLocalTime();          
            _contentName = item.contentName;            
            SetOperation(item.operation);
            // new Guid(string) throws FormatException when contentId is not a valid GUID string,
            // and ArgumentNullException when it is null.
            _contentId = new Guid(item.contentId);    
        }

        #endregion

        #region Public Properties

        public string User
        {
            get => _user;
            set => this.Set(ref _user, value);
        }

        public DateTime Date
        {
            get => _date;
            set => this.Set(ref _date, value);
        }

        public string ContentName
        {
            get => _contentName;
            set => this.Set(ref _contentName, value);
        }
        
        public string Operation
        {
            get => _operation;
            set => this.Set(ref _operation, value);
        }
        
        public string OperationColor
        {
            get => _operationColor;
            set => this.Set(ref _operationColor, value);
        }
        
        public Guid ContentId
        {
            get => _contentId;
            set => this.Set(ref _contentId, value);
        }

        #endregion

        #region Private Methods

        private void SetOperation(string type)
        {
            // Matching is exact and case sensitive: "Add" gives ADDED with ADDED_COLOR, "Remove"
            // gives REMOVED with REMOVE_COLOR, and anything else, including null or "add", falls
            // through to MODIFIED.
            switch (type)
            {
                case "Add":
                    this._operation = ADDED;
                    this._operationColor = ADDED_COLOR;
                    break;
                case "Remove":
                    this._operation = REMOVED;
                    this._operationColor = REMOVE_COLOR;
                    break;
                default:
                    this._operation = MODIFIED;
                    this._operationColor = MODIFY_COLOR;
                    break;
            }
        }

        #endregion
    }
}
