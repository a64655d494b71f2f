/*
 * Gives each of four features a fixed identifier, kept as a const lowercase hyphenated GUID
 * string.
 */
namespace AVAIL.Infrastructure.Constants
{
    public static class FeatureId
    {
        public const string RevitVersioning = "4868292b-a7bc-477c-8575-4d783169c209";
        public const string Palettes = "0e8d55c2-d0d5-470a-b63d-61dc77006849";
        public const string RevitExtensibleStorage = "b3be8a7f-e2ed-4523-a6a3-f97c1315107d";
        public const string ImportAPI = "e30bac2b-3757-4073-b216-57f8e475a750";
    }
}
