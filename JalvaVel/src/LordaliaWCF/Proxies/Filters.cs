namespace JalvaVel.LordaliaWCF {
    
    public partial class Filters {
    }
}
