/*
 * Progress display callbacks, with ReportProgress passing a double between start and finish or
 * close.
 */
namespace tordeno.Common
{
    public interface ReportProgressInterface
    {
        void StartProgress();

        void CloseProgress();

        void ReportProgress(double p);

        void FinishProgress();
    }
}
