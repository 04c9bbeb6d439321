using SdlDB = JalvaVel.SdlDB;

namespace ShSERVER
{
    /// <summary>The POS tablets' link to this server; on creation it logs whether tablets may post to it.</summary>
    public class TabletPOS
    {
        public TabletPOS()
        {
            SdlDB.WriteLog("Tablet POS " + (SdlDB.DBServer.PosRemoteServerCanBeUsed() ? "may" : "may not") + " use this server", SdlDB.LogType.Pos);
        }
    }
}
