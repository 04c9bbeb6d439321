namespace JalvaVel.LordaliaWCF {
    
    public partial class Structs {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
        [System.SerializableAttribute()]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Runtime.Serialization.DataContractAttribute(Name="Structs.GoodsReturnDetailsStruct", Namespace="http://schemas.datacontract.org/2004/07/BelraBex")]
        public partial struct GoodsReturnDetailsStruct : System.Runtime.Serialization.IExtensibleDataObject {
            
            [System.NonSerializedAttribute()]
            private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private int StorageAreaIDField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private decimal UnitsReturnedField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private int MeasurementIDField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private decimal TotalGoodsOnHandField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private double TaxPercentageField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private decimal UnitPriceField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private int ProductIDField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private string OrderNumberField;
            
            [System.Runtime.Serialization.OptionalFieldAttribute()]
            private int GoodsIDField;
            
            public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
                get {
                    return this.extensionDataField;
                }
                set {
                    this.extensionDataField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public int GoodsID {
                get {
                    return this.GoodsIDField;
                }
                set {
                    this.GoodsIDField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public string OrderNumber {
                get {
                    return this.OrderNumberField;
                }
                set {
                    this.OrderNumberField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public int ProductID {
                get {
                    return this.ProductIDField;
                }
                set {
                    this.ProductIDField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public decimal UnitPrice {
                get {
                    return this.UnitPriceField;
                }
                set {
                    this.UnitPriceField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public double TaxPercentage {
                get {
                    return this.TaxPercentageField;
                }
                set {
                    this.TaxPercentageField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public decimal TotalGoodsOnHand {
                get {
                    return this.TotalGoodsOnHandField;
                }
                set {
                    this.TotalGoodsOnHandField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public int MeasurementID {
                get {
                    return this.MeasurementIDField;
                }
                set {
                    this.MeasurementIDField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public decimal UnitsReturned {
                get {
                    return this.UnitsReturnedField;
                }
                set {
                    this.UnitsReturnedField = value;
                }
            }
            
            [System.Runtime.Serialization.DataMemberAttribute()]
            public int StorageAreaID {
                get {
                    return this.StorageAreaIDField;
                }
                set {
                    this.StorageAreaIDField = value;
                }
            }
        }
    }
}
