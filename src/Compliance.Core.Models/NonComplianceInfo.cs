/*
 * Collects the nonconformities found for one test date, in one array per kind of check.
 */
using System;

namespace Compliance.Core.Models;

public class NonComplianceInfo
{
    public DateTimeOffset TestDate { get; set; }
    /// <summary>
    /// Every array starts empty rather than null, so callers can count or loop over them without
    /// null checks. The public setters can still replace any of them.
    /// </summary>
    public NonConformity[] MinTotalRest7NonConformities { get; set; } = [];
    public NonConformity[] MaxTotalWork7NonConformities { get; set; } = [];
    public NonConformity[] MaxTotalWork24NonConformities { get; set; } = [];
    public NonConformity[] MaxTotalWork2Periods24NonConformities { get; set; } = [];
    public NonConformity[] MinTotalRest24NonConformities { get; set; } = [];
    public NonConformity[] MinTotalRest2Periods24NonConformities { get; set; } = [];
    public NonConformity[] MinContinuousRest24NonConformities { get; set; } = [];
    public NonConformity[] TwoDayDerogationNonConformities { get; set; } = [];

    public NonComplianceInfo(DateTimeOffset testDate)
    {
        TestDate = testDate;
    }
}
