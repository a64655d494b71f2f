namespace AVAIL.Infrastructure.Interfaces
{
    /// <summary>
    /// This interface is used by PlacidVoyager publishers to package up all relevant information about a request a user makes.  This allows you to see which users are doing what.  
    /// For example, you can use the UserID property to store the Avail Alias of the logged in user, or use the SourceApplication to identify the app they are using.
    /// The SourceMode can be used to identify which area of the application a user is doing something in.  
    /// So for example, in Armada, queries can come from either the channel area, catalog area, search area, etc.  Using SourceMode, you can see which part of the application a query is coming from, and analyze your request logs accordingly.
    /// </summary>
    public interface IEventActivity
    {
        /// <summary>
        /// Holds an alias, organization identifier or email, so no single format can be assumed.
        /// </summary>
        string UserID { get; set; }          //To identify a user,  use their avail alias, organizationID, or email:

        /// <summary>
        /// Account the activity belongs to.
        /// </summary>
        string AccountID { get; set; }

        /// <summary>
        /// Values are upper-case application names.
        /// </summary>
        string SourceApplication { get; set; }      //ARMADA, MARKETPLACE, etc.

        /// <summary>
        /// Lets requests from one application be told apart by the area they came from.
        /// </summary>
        string SourceMode { get; set; }           //Some cases we need to know if a user is in Channel mode or Catalog mode in Armada, for example.

        /// <summary>
        /// Implementations must fill the custom dimensions before publishing, or the publisher has
        /// nothing to convert.
        /// </summary>
        void SetCustomDimensions();               //Override this in derived classes, so IL/PlacidVoyager publishers will know how to convert these dimensions for the publishing engine.
    }
}
