namespace SOLRELIO.Network
{
    /// <summary>Whether items are grouped by their read or by their write command.</summary>
    public enum CommandType
    {
        Read,
        Write
    }
}
