/*
 * An Entity extended with its report definition and its result rows, where each row is a sequence
 * of strings.
 */
using System;
using System.Collections.Generic;

namespace Zalleren.APIData.Net2
{
    public class Report : Entity
    {
        public ReportDefinition ReportDefinition { get; set; }
        public IEnumerable<IEnumerable<String>> ReportItems { get; set; }
    }
}
