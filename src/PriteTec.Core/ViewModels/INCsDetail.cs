/*
 * Exposes timelines and an optional filter date for the NCs detail view.
 */
using PriteTec.Core.Models.DataModels;
using System;
using System.Collections.Generic;

namespace PriteTec.Core.ViewModels
{
    public interface INCsDetail
    {
        List<Timeline> Timelines { get; }
        DateTime? ToFilter { get; }
    }
}
