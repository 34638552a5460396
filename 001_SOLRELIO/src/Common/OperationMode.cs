namespace SOLRELIO.Common
{
    /// <summary>
    /// Whether an operation goes to the connected device or to the offline data set.
    /// </summary>
    public enum OperationMode
    {
        Online,
        Offline
    }
}
