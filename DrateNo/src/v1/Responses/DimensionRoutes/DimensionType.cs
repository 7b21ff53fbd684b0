/*
 * Numeric codes for dimension kinds; Standard is zero and so the enum's default value.
 */
using DrateNo.Http;

namespace DrateNo.v1.Responses.DimensionRoutes
{
    /// <summary>
    /// Request type
    /// </summary>
    public enum DimensionType : int
    {
        Standard = 0,
        Measure = 1,
        Time = 2,
        Scenario = 3,
        Geography = 4
    }
}
