namespace BRINOFEN.Base
{
    /// <summary>
    /// Repository for model objects that are built without the container.
    /// </summary>
    public static class MXRepo
    {
        public static Repository Repository { get; } = new Repository();
    }
}
