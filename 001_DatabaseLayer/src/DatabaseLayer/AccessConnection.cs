namespace DatabaseLayer
{
    /// <summary>
    /// Connection-string prefix of the Access database; the data source path follows it
    /// </summary>
    public static class AccessConnection
    {
        public const string Prefix = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=";
    }
}
