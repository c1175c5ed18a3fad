/*
 * Describes a regime: its test basis, rest or work basis, configuration text and the dates it
 * applies, possibly open-ended.
 */
using System;

namespace Compliance.Core.Models;

public class Regime
{
    public int Id { get; set; }
    public TestBasis TestBasis { get; }
    public RegimeBasis Basis { get; }
    /// <summary>
    /// Stored as given; nothing here checks it against a schema.
    /// </summary>
    public string TestConfiguration { get; set; }
    public NullableDateRange DateRange { get; }

    public Regime(int id,
        TestBasis testBasis,
        RegimeBasis basis, 
        string testConfiguration, 
        DateTimeOffset startDate, 
        DateTimeOffset? endDate)
    {
        Id = id;
        TestBasis = testBasis;
        Basis = basis;
        TestConfiguration = testConfiguration;
        // Throws ArgumentException if endDate is given but is not after startDate.
        DateRange = new NullableDateRange(startDate, endDate);
    }
}
