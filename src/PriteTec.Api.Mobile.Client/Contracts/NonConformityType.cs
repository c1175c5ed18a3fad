/*
 * Enumerates the non-conformity kinds the contracts exchange, each bound to a fixed integer from 0
 * to 8 and to a wire string through EnumMember. A string enum converter writes and reads the
 * EnumMember value, so renaming a member is harmless, while changing a Value string or an integer
 * breaks agreement with the other side.
 */
namespace PriteTec.Api.Mobile.Client.Contracts
{
    using System = global::System;

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "10.1.23.0 (Newtonsoft.Json v12.0.0.0)")]
    public enum NonConformityType
    {
        [System.Runtime.Serialization.EnumMember(Value = @"MaxTotalWork24")]
        MaxTotalWork24 = 0,
    
        [System.Runtime.Serialization.EnumMember(Value = @"MaxTotalWork7")]
        MaxTotalWork7 = 1,
    
        [System.Runtime.Serialization.EnumMember(Value = @"MinContinuousRest24")]
        MinContinuousRest24 = 2,
    
        [System.Runtime.Serialization.EnumMember(Value = @"MinTotalRest24")]
        MinTotalRest24 = 3,
    
        [System.Runtime.Serialization.EnumMember(Value = @"MinTotalRest7")]
        MinTotalRest7 = 4,
    
        [System.Runtime.Serialization.EnumMember(Value = @"OPA9024")]
        OPA9024 = 5,
    
        [System.Runtime.Serialization.EnumMember(Value = @"OPA9072")]
        OPA9072 = 6,
    
        [System.Runtime.Serialization.EnumMember(Value = @"TwoDayDerogation")]
        TwoDayDerogation = 7,
    
        [System.Runtime.Serialization.EnumMember(Value = @"MinTotalRest2Periods24")]
        MinTotalRest2Periods24 = 8,

    }

}
