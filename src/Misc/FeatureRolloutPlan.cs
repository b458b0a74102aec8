/*
 * Holds a WriteExcel method that takes a target file path and has an empty body.
 */
namespace MelteVia
{
    public class FeatureRolloutPlan
    {
        public void WriteExcel(string featureRolloutPlanFilePath)
        {

        }
    }
}
