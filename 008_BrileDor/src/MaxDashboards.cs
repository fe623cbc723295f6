namespace BrileDor
{
    /// <summary>
    /// The dashboards of a user's session as DashboardProperties deletes its key indicators through them: the
    /// metrics of the session's DSPGenerator. The page type and workspace name the session, which the generator
    /// already keeps.
    /// </summary>
    public class MaxDashboards
    {
        private readonly IDSPGenerator m_generator;

        internal MaxDashboards(IDSPGenerator generator)
        {
            m_generator = generator;
        }

        public MetricProperties GetMetric(int dashboardPageType, string sDB, string sUID, string loginString, string metricID)
        {
            return m_generator.GetMetric(sUID, loginString, metricID);
        }

        public bool DeleteMetric(int dashboardPageType, string sDB, string sUID, string loginString, string dashboardID, string metricID)
        {
            return m_generator.DeleteMetric(sUID, loginString, dashboardID, metricID);
        }
    }
}
