namespace ShSERVER
{
    /// <summary>
    /// The versioning of the workstation programs; the server creates it at start-up (mWsVersion)
    /// and nothing reads it yet, so it holds no members.
    /// </summary>
    public class cVersioning
    {
    }
}
