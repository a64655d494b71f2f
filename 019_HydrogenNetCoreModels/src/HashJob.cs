/*
 * Gives a location and whether it is now being hashed.
 */
namespace Hydrogen.Net.Core.Models
{
    public class HashJob
    {
        public string Location {get;set;}
        public bool InProcess {get;set;}
    }
}
