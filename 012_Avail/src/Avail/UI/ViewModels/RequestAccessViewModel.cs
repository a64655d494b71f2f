/*
 * Holds the state behind a request-access prompt for a channel, in one of two modes: connector or
 * vendor. SetAsConnector fills the fields from a channel and a connector service. SetAsVendor
 * fills them from values stored on the channel. Both write the backing fields directly and then
 * call NotifyChanges once, while the public setters each go through Set for a single property.
 */
using Avail.UI.Interfaces;
using AVAIL.Infrastructure;
using AVAIL.Infrastructure.Interfaces;

namespace Avail.UI.ViewModels
{
    public class RequestAccessViewModel : ViewModelBase, IStatusProvider
    {
        private Status _status;
        private bool _isSuccess;
        private bool _error;
        private bool _isConnector;
        private bool _needsCredentials;        
        private string _channelName = string.Empty;
        private string _authorizerName = string.Empty;
        private string _description = string.Empty;
        private string _purchaseUri = string.Empty;
        private string _username = string.Empty;
        private string _password = string.Empty;
        private IChannel _channel;

        /// <summary>
        /// The setter is private, so outside code changes the channel only through SetAsConnector
        /// or SetAsVendor.
        /// </summary>
        public virtual IChannel Channel
        {
            get { return _channel; }
            private set { _channel = value; }
        }
        public Status Status
        {
            get { return _status; }
            set { Set(ref _status, value); }
        }
        public bool IsConnector
        {
            get { return _isConnector; }
            set { Set(ref _isConnector, value); }
        }
        public bool NeedsCredentials
        {
            get { return _needsCredentials; }
            set { Set(ref _needsCredentials, value); }
        }
        public bool Error
        {
           get { return _error; }
            set { Set(ref _error, value); }
        }
        public bool IsSuccess
        {
            get { return _isSuccess; }
            set { Set(ref _isSuccess, value); }
        }
        public string ChannelName
        {
            get { return _channelName; }
            set { Set(ref _channelName, value); }               
        }
        public string AuthorizerName
        {
            get { return _authorizerName; }
            set { Set(ref _authorizerName, value); }                
        }
        public string Description
        {
            get { return _description; }
            set { Set(ref _description, value); }                
        }
        public string PurchaseUri
        {
            get { return _purchaseUri; }
            set { Set(ref _purchaseUri, value); }                
        }
        public string Username
        {
            get { return _username; }
            set { Set(ref _username, value); }
        }
        public string Password
        {
            get { return _password; }
            set { Set(ref _password, value); }
        }
        
        public RequestAccessViewModel()
        {
            Initialize();
        }

        /// <summary>
        /// Connector mode uses the service title as the authorizer name and the channel name as the
        /// description. Credentials are requested only when the service's isAuthOnClientSideNeeded
        /// flag is false. Any username and password typed earlier are wiped. PurchaseUri keeps its
        /// earlier value.
        /// </summary>
        public void SetAsConnector(IChannel channel, IConnectorService service)
        {
            _channel = channel;

            _authorizerName = service.title;
            _description = channel.Name;
            _isConnector = true;
            _needsCredentials = !service.isAuthOnClientSideNeeded;
            _username = string.Empty;
            _password = string.Empty;

            NotifyChanges();
        }
        /// <summary>
        /// Vendor mode reads the authorizer, description and purchase link from objects stored on
        /// the channel under fixed keys. NeedsCredentials, Username and Password keep whatever
        /// values they had before this call.
        /// </summary>
        public void SetAsVendor(IChannel channel)
        {
            _channel = channel;

            _isConnector = false;
            _authorizerName =  channel.GetObject<string>("VendorName");
            _description = channel.GetObject<string>("VendorProductName");
            _purchaseUri = channel.GetObject<string>("VendorPurchaseUri");            

            NotifyChanges();
        }

        private void Initialize()
        {
        }
    }
}
