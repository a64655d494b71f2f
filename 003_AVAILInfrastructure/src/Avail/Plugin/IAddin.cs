namespace Avail.Plugin
{
    /// <summary>
    /// What every add-in part tells about itself.
    /// </summary>
    public interface IAddin
    {
        string Publisher { get; }
    }

    /// <summary>
    /// The entry of an add-in: it registers its handlers when initialized.
    /// </summary>
    public interface IAddinInitializer : IAddin
    {
        void Initialize();
    }

    public interface IDragHandler : IAddin
    {
        bool CanDrag(string content);

        bool Drag(string content);
    }

    public interface ILoadHandler : IAddin
    {
        bool Load(string file);
    }

    public interface IDownloadHandler : IAddin
    {
        void OnDownloadComplete(string path);
    }

    public interface ITagGenerator : IAddin
    {
    }

    public interface IThumbnailVirtualizer : IAddin
    {
    }

    /// <summary>
    /// Where add-ins register their handlers, each for a file type or a content expression.
    /// </summary>
    public interface IAddinRegisterService
    {
        void Register(ITagGenerator tagGenerator, string contentExpression);

        void Register(IDragHandler dragHandler, string fileType);

        void Register(ILoadHandler handler, string fileType);

        void Register(IDownloadHandler downloadHandler, string fileType);

        void Register(IThumbnailVirtualizer handler, string fileType);
    }
}
