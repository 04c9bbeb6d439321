namespace LANREVO.SiteMinderServiceV2 {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.79.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.opentravel.org/OTA/2003/05")]
    public enum ActionType {
        
        [System.Xml.Serialization.XmlEnumAttribute("Add-Update")]
        AddUpdate,
        
        Cancel,
        
        Delete,
        
        Add,
        
        Replace,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.79.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.opentravel.org/OTA/2003/05")]
    public enum AmountDeterminationType {
        
        Inclusive,
        
        Exclusive,
        
        Cumulative,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.79.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.opentravel.org/OTA/2003/05")]
    public enum AvailabilityStatusType {
        
        Open,
        
        Close,
        
        ClosedOnArrival,
        
        ClosedOnArrivalOnRequest,
        
        OnRequest,
        
        RemoveCloseOnly,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.79.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.opentravel.org/OTA/2003/05")]
    public enum AccessesTypeAccessActionType {
        
        Create,
        
        Read,
        
        Update,
        
        Delete,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.79.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.opentravel.org/OTA/2003/05")]
    public enum AffiliationInfoTypeAwardRatingSymbol {
        
        Diamond,
        
        Star,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.79.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.opentravel.org/OTA/2003/05")]
    public enum AgreementsTypeProfileSecurityAccessType {
        
        ReadOnly,
        
        ReadWrite,
        
        NoAccess,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.79.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.opentravel.org/OTA/2003/05")]
    public enum AgreementsTypeProfileSecurityAccessingOrganizationType {
        
        ProfileOwner,
        
        IATA,
        
        Other,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.79.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.opentravel.org/OTA/2003/05")]
    public enum AirlinePrefTypeFlightTypePrefNonScheduledFltInfo {
        
        ChartersOnly,
        
        ExcludeCharters,
        
        All,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.79.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.opentravel.org/OTA/2003/05")]
    public enum AirlinePrefTypeFlightTypePrefRoutingType {
        
        Normal,
        
        Mirror,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.79.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.opentravel.org/OTA/2003/05")]
    public enum AirlinePrefTypeSeatPrefFlightDistanceQualifier {
        
        LongHaul,
        
        ShortHaul,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.79.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.opentravel.org/OTA/2003/05")]
    public enum AirlinePrefTypeTourCodePrefStaffTourCodeInfoStaffType {
        
        Current,
        
        Duty,
        
        CabinCrew,
        
        Retired,
        
        TechCrew,
        
        UnaccompaniedFamilyMember,
        
        OtherAirlinePersonnel,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.79.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.opentravel.org/OTA/2003/05")]
    public enum AmenityOptionTypeDeliveryLocation {
        
        diningroom,
        
        cabin,
        
        person,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.79.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.opentravel.org/OTA/2003/05")]
    public enum AmountPercentTypeApplyAs {
        
        FirstNightDeposit,
        
        LastNightDepost,
        
        FirstAndLastNightDeposit,
        
        FirstNightPayment,
        
        LastNightPayment,
        
        FirstAndLastNightPayment,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.79.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.opentravel.org/OTA/2003/05")]
    public enum AmountPercentTypeBasisType {
        
        FullStay,
        
        Nights,
        
        FirstLast,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.79.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.opentravel.org/OTA/2003/05")]
    public enum AmountTypeDiscountAppliesTo {
        
        Base,
        
        AdditionalGuestAmount,
        
        Fee,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.79.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.opentravel.org/OTA/2003/05")]
    public enum AvailStatusMessageTypeBookingLimitMessageType {
        
        RemoveLimit,
        
        SetLimit,
        
        AdjustLimit,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.79.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.opentravel.org/OTA/2003/05")]
    public enum BookFlightSegmentTypeE_TicketEligibility {
        
        Eligible,
        
        [System.Xml.Serialization.XmlEnumAttribute("Not Eligible")]
        NotEligible,
        
        Required,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.79.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.opentravel.org/OTA/2003/05")]
    public enum BookingRulesTypeBookingRuleAcceptableGuaranteeGuaranteePolicyType {
        
        NoGuaranteesAccepted,
        
        GuaranteesAccepted,
        
        GuaranteesRequired,
        
        DepositRequired,
        
        GuaranteesNotRequired,
        
        DepositNotRequired,
        
        PrepayRequired,
        
        PrepayNotRequired,
        
        NoDepositsAccepted,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.79.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.opentravel.org/OTA/2003/05")]
    public enum BookingRulesTypeBookingRuleAdditionalRuleAdditionalRule {
        
        IsCancelable,
        
        IsModifiable,
        
        IsRefundable,
        
        NotCancelable,
        
        NotModifiable,
        
        NotRefundable,
        
        IsCommissionable,
        
        NotCommissionable,
        
        CertificateRequired,
        
        ID_Required,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.79.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.opentravel.org/OTA/2003/05")]
    public enum BookingRulesTypeBookingRuleCheckoutChargeType {
        
        Early,
        
        Late,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.79.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.opentravel.org/OTA/2003/05")]
    public enum BookingRulesTypeBookingRuleOffsetCalculationMode {
        
        BeforeBlockStartDate,
        
        AfterBlockCreation,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.79.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.opentravel.org/OTA/2003/05")]
    public enum CabinOptionTypePositionInShip {
        
        Aft,
        
        Forward,
        
        Midship,
    }
}
