/*
 * Enumerates the work history states, numbered 0 to 7, with each EnumMember value matching its
 * member name.
 */
namespace PriteTec.Api.Mobile.Client.Contracts
{
    using System = global::System;

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "10.1.23.0 (Newtonsoft.Json v12.0.0.0)")]
    public enum WorkHistoryState
    {
        [System.Runtime.Serialization.EnumMember(Value = @"SeaService")]
        SeaService = 0,
    
        [System.Runtime.Serialization.EnumMember(Value = @"LeftCompany")]
        LeftCompany = 1,
    
        [System.Runtime.Serialization.EnumMember(Value = @"Training")]
        Training = 2,
    
        [System.Runtime.Serialization.EnumMember(Value = @"OffPay")]
        OffPay = 3,
    
        [System.Runtime.Serialization.EnumMember(Value = @"OnLeave")]
        OnLeave = 4,
    
        [System.Runtime.Serialization.EnumMember(Value = @"Secondment")]
        Secondment = 5,
    
        [System.Runtime.Serialization.EnumMember(Value = @"Sick")]
        Sick = 6,
    
        /// <summary>
        /// Other sits last at 7; inserting a member before it would renumber it and change the
        /// integer form of stored or sent values.
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = @"Other")]
        Other = 7,

    }

}
