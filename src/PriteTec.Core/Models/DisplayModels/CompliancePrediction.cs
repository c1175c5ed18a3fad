/*
 * Pairs a DateTime result with a ComplianceState value for display.
 */
using PriteTec.Core.Models.Enums;
using System;

namespace PriteTec.Core.Models.DisplayModels
{
    public class CompliancePrediction
    {
        public DateTime PredictionResult { get; set; }
        public ComplianceState ComplianceState { get; set; }
    }
}
