namespace JalvaVel.LordaliaWCF {
    
    public partial class Enums {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.Runtime.Serialization.DataContractAttribute(Name="Enums.ShAppTypes", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public enum ShAppTypes : int {
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            ShTests = 0,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            ShBOS = 1,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            RES = 2,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            ShRESTORE = 4,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            ShBANK = 8,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            ShINT = 16,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            DBMaint = 32,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            ShCSales = 64,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            CMS = 128,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            CSS = 256,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            ShServer = 512,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            NB = 1024,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            POS = 2048,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            ShConvert = 4096,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            POSAdmin = 8192,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            WCF = 8193,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            ACC = 8194,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            CRS = 8195,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            WEB = 8196,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            LITE = 8197,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            TEL = 8198,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            SMS = 8199,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            POSI_P = 8200,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            POSI_G = 8201,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            POSI_O = 8202,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            DEMO = 8203,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            GOA = 8204,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            POSAPP = 8205,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            CHECKIN = 8206,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            CHECKOUT = 8207,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            EGUESS = 8208,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            EPAY = 8209,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            MJEST = 8210,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            MPAY = 8211,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            PAS = 8212,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            SAGEONE = 8213,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            GREVUE = 8214,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            REM = 8215,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            SCHAN = 8216,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            SITE = 8217,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            STAAH = 8218,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            Trevpar = 8219,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            eGuest = 8220,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            eRes = 8221,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            HW = 8222,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            RM = 8223,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            REP = 8224,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            LordaliaWeb = 8225,
            
            [System.Runtime.Serialization.EnumMemberAttribute()]
            BPay = 8226,
            
            // The CMS program (ShCMS) runs as CorporateSkin: the Conference Management System
            // in its corporate skin; not a member of the data contract.
            CorporateSkin = CMS,
            
            // The Web API host (WEBHOST) starts the client core as PMS, the PMS.dll of ShINT;
            // not a member of the data contract.
            PMS = ShINT,
            
            // Editions the venue setup (WelroVex SuhVenueForm) tells apart; no program here
            // starts as either, and neither is a member of the data contract.
            DES = 0x10000,
            
            CleanService = 0x20000,
        }
    }
}
