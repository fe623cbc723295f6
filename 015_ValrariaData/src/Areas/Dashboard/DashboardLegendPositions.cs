namespace Valraria.Data
{
    /// <summary>
    /// Where a chart indicator puts its legend (the indicator's IndicatorLegendPosition). The values are those of
    /// the dashboard definition's KeyIndicatorProperties.Position, which also has Center (5) between Inside and
    /// Outside, so Outside keeps 6.
    /// </summary>
    public enum DashboardLegendPositions : short
    {
        DSPLegendPositions_Left = 0,
        DSPLegendPositions_Right = 1,
        DSPLegendPositions_Top = 2,
        DSPLegendPositions_Bottom = 3,
        DSPLegendPositions_Inside = 4,
        DSPLegendPositions_Outside = 6,
    }
}
