namespace SOLRELIO.Common
{
    /// <summary>
    /// The mode a device operation is asked in.
    /// </summary>
    public enum OperationMode
    {
        Online,
        Offline,
        Observer,
        Cache
    }
}
