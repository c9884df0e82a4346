/*
 * Read-only snapshot of a multi-step job's progress: the overall step, the total step count and a
 * description, plus an inner step counter whose total may be null.
 */
namespace FTM.UI.PlanModule.SMKSyncEntities
{
    public class ProgressInfo
    {
        public ProgressInfo(int currentStep, int stepsCount, string stepDescription, int detailedStep, int? detailedStepsCount)
        {
            CurrentStep = currentStep;
            StepsCount = stepsCount;
            StepDescription = stepDescription;
            DetailedStep = detailedStep;
            DetailedStepsCount = detailedStepsCount;
        }

        public int CurrentStep { get; private set; }
        public int StepsCount { get; private set; }
        public string StepDescription { get; private set; }
        public int DetailedStep { get; private set; }
        /// <summary>
        /// Null means the inner total is unknown; the download entity passes zero and null here
        /// because it reports no inner progress.
        /// </summary>
        public int? DetailedStepsCount { get; private set; }
    }
}
