namespace JalvaVel.LordaliaWCF {
    
    public partial class Constants {
    }
}
