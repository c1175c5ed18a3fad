/*
 * Classifies validation statuses and works out a timesheet's status as of a given moment.
 */
using PriteTec.Core.Models.DataModels;
using PriteTec.Core.Models.Enums;
using System;

namespace PriteTec.Core.Helpers
{
    public static class ValidationStatusExtension
    {
        /// <summary>
        /// NotValid and NotUsed are the only invalid statuses, and IsNotValid is the exact
        /// complement.
        /// </summary>
        public static bool IsValid(this ValidationStatus validationStatus)
        {
            return validationStatus != ValidationStatus.NotValid && validationStatus != ValidationStatus.NotUsed;
        }

        public static bool IsNotValid(this ValidationStatus validationStatus)
        {
            return validationStatus == ValidationStatus.NotValid || validationStatus == ValidationStatus.NotUsed;
        }

        public static ValidationStatus GetValidationStatusOnDate(this Timesheet timesheet, DateTime now)
        {
            // A timesheet that has not started is NotValid, and one that is still running is
            // NotReady. A start or end equal to now counts as reached.
            if (timesheet.StartDate > now)
            {
                return ValidationStatus.NotValid;
            }

            if (timesheet.EndDate > now)
            {
                return ValidationStatus.NotReady;
            }

            return timesheet.ValidationStatus;
        }
    }
}
