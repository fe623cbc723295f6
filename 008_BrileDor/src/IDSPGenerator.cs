namespace BrileDor
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The COM interface of DSPGenerator, declared as IImgGenerator is (its class interface, AutoDual, carries the
    /// rest), with the members that MaxDashboards hands on to.
    /// </summary>
    [Guid("0D8A2E47-5C1B-4F3A-9E62-7B4C1D9A3F58")]
    interface IDSPGenerator
    {
        void Close();
        MetricProperties GetMetric(string userID, string loginString, string metricID);
        bool DeleteMetric(string userID, string loginString, string dashboardID, string metricID);
    }
}
