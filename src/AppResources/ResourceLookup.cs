// Placeholder for the program's string table. Its texts are hidden and are not part of this project:
// each id answers a placeholder made from the id alone ("#" and the id), nothing is decoded.
namespace GalriTec.Velvalin.UnitMaster.AppResources
{
    internal static class ResourceLookup
    {
        public static string GetString(int id) => "#" + id;
    }
}
