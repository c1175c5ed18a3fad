using System;
using System.Threading.Tasks;
using Compliance.Core.Interfaces;
using Prediction.Engine.Exceptions;

namespace Prediction.Engine
{
    /// <summary>
    /// Class to encapsulate the start of the check that some of the test bases require. Some test bases don't check for zenlelin exceptions so this class encapsulates that logic.
    /// </summary>
    public class PredictionTestRunner
    {
        /// <summary>
        /// The standard calculation method which does not check for zenlelin exceptions.
        /// </summary>
        public async Task Run(int[] hours, ITestInterface complianceTest)
        {
            // Passing false means the zenlelin path is never taken, so any breach found by
            // Calculate throws.
            await Calc(hours, false, null, null, complianceTest);
        }

        /// <summary>
        /// The calculation method which checks for zenlelin exceptions. This requires the current data on previous zenlelin exceptions usage
        /// </summary>
        public async Task Run(int[] hours, bool checkForZenlelinExceptions, int[] previousDailyZenlelinUsage, bool[] previousWeeklyZenlelinExceptionUsage, ITestInterface complianceTest)
        {
            await Calc(hours, checkForZenlelinExceptions, previousDailyZenlelinUsage, previousWeeklyZenlelinExceptionUsage, complianceTest);
        }


        /// <summary>
        /// Encapsulated logic for testing the compliance tests.
        /// </summary>
        private Task Calc(int[] hours, bool checkForZenlelinExceptions, int[] previousDailyZenlelinUsage, bool[] previousWeeklyZenlelinExceptionUsage, ITestInterface complianceTest)
        {
            // If there are no ones in the array, then there is no work to be done, so we can leave early.
            if (Array.IndexOf( hours, 1) == -1)
            {
                // Without this, Calculate would still run on an all-zero pattern. Here the test is
                // never called at all.
                return Task.CompletedTask;
            }

            // Calculate the test
            if (complianceTest.Calculate(hours))
            {
                // Base requires zenlelin exception checking

                if (checkForZenlelinExceptions && complianceTest.CheckForZenlelinExceptionCandidate(hours))
                {
                    // This is the only way a breach reported by Calculate can pass: the test must
                    // accept the previous usage history. The usage arrays are read only on this
                    // path, so the nulls from the plain Run never reach it.
                    if (!complianceTest.CheckForZenlelinCompliance(previousDailyZenlelinUsage, previousWeeklyZenlelinExceptionUsage))
                        throw new NonConformingException();
                }
                else
                {
                    // Reached when zenlelin checking is off or the hours are not a zenlelin
                    // candidate.
                    throw new NonConformingException();
                }
            }

            // The work is synchronous, so exceptions are thrown before any Task exists and surface
            // through the awaiting Run.
            return Task.CompletedTask;
        }
    }
}
