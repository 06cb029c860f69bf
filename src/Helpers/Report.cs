using System;
using System.Collections.Generic;

namespace Template.Helpers
{
    /// <summary>
    /// Result of one played level: counts, rewards, outcome and the answered items.
    /// </summary>
    [Serializable]
    public class Report
    {
        public DateTime startDateTime;
        public int lessonId;
        public string completedDifficulty;
        public string completeCondition;
        public int correct;
        public int wrong;
        public int coins;
        public int gems;
        public List<IReportItem> items = new List<IReportItem>();
    }

    /// <summary>
    /// Wraps a report so its JSON has a top-level "report" key.
    /// </summary>
    [Serializable]
    public class RootReport
    {
        public Report report;

        public RootReport(Report report)
        {
            this.report = report;
        }
    }
}
