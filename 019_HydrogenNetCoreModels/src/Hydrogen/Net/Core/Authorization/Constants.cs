namespace Hydrogen.Net.Core.Authorization
{
    public static class Constants
    {
        /// <summary>
        /// The claim group a search asks for with its results: the "Content.*" claims, such as
        /// Content.Threshold and Content.DeleteComment.
        /// </summary>
        public const string CLAIMS_CONTENT = "Content";
    }
}
