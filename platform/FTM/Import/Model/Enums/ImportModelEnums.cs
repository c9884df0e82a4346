namespace FTM.Import.Model.Enums
{
    // The import model's enums; the module imports this namespace (ProviderDB) but uses none yet.
    internal enum ImportModelEnums
    {
    }
}
