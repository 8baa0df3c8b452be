/*
 * Declares the timer interval, capacity, per-iteration limit and readiness check a processor
 * consults.
 */
namespace Alnotor.Infrastructure.Statistics.Processor.Regulator
{
    public interface IProcessorEventRegulator
    {
        int GetTimerInterval();

        bool CanProcessData();

        int GetMaxCapacity();

        int GetMaxEventPerIteration();
    }
}
