namespace PELLATIA.Droid
{
    /// <summary>
    /// Settings of the local store; both SQLite services open the file named here.
    /// </summary>
    public class LocalSettings
    {
        public string _dbFileName = "PELLATIA.db3";
    }
}
