/*
 * Maps each EmployeePublishOption to a description string and decodes an integer bit mask into the
 * options whose bits it contains; the static constructor fills the description table before either
 * method runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Capture.Mobile.Shared.Enums
{
    public static class EmployeePublishOptions
    {
        static EmployeePublishOptions()
        {
            _optionDescriptions = new Dictionary<EmployeePublishOption, string>();
            _optionDescriptions.Add(EmployeePublishOption.NoEmployees, string.Empty);
            _optionDescriptions.Add(EmployeePublishOption.AllEmployees, string.Empty);
            _optionDescriptions.Add(EmployeePublishOption.EmployeesInGroup, string.Empty);
            _optionDescriptions.Add(EmployeePublishOption.IndividualEmployees, string.Empty);
            _optionDescriptions.Add(EmployeePublishOption.AllInGroup, string.Empty);
            _optionDescriptions.Add(EmployeePublishOption.Role, string.Empty);
        }

        private static readonly Dictionary<EmployeePublishOption, string> _optionDescriptions;

        /// <summary>
        /// Every option added above maps to an empty string, and an option not added throws
        /// KeyNotFoundException from the indexer.
        /// </summary>
        public static string Description(EmployeePublishOption option)
        {
            return _optionDescriptions[option];
        }

        /// <summary>
        /// Treats valueToConvert as flags, e.g. with 6, members valued 2, 4 or 6 are kept while
        /// members valued 1 or 8 are left out.
        /// </summary>
        public static List<EmployeePublishOption> ListOfEmployeePublishOptions(int valueToConvert)
        {
            List<EmployeePublishOption> listOfReturnArtifacts = new List<EmployeePublishOption>();
            foreach (EmployeePublishOption suits in Enum.GetValues(typeof(EmployeePublishOption)))
            {
                // Zero and negative members never match, and a multi-bit member matches only when
                // all its bits are set.
                if ((int)suits > 0 &&
                   (valueToConvert & (int)suits) == (int)suits)
                {
                    if (!listOfReturnArtifacts.Contains(suits))
                        listOfReturnArtifacts.Add(suits);
                }
                else
                {
                    if (listOfReturnArtifacts.Contains(suits))
                        listOfReturnArtifacts.Remove(suits);
                }
            }
            // A mask that matches nothing, such as 0, yields a single NoEmployees entry rather
            // than an empty list.
            if (listOfReturnArtifacts.Count == 0)
                listOfReturnArtifacts.Add(EmployeePublishOption.NoEmployees);
            return listOfReturnArtifacts;
        }
    }

}
