namespace SelraTix.Commons.Events
{
    public interface IApplicationEventManager
    {
        void PublishEvent(ApplicationEvent appEvent);

        int CountListeners<T>() where T : ApplicationEvent;

        void LoadEventListeners(string assemblyName);

        void SuppressEventForThread<T>() where T : ApplicationEvent;

        void UnsuppressEventForThread<T>() where T : ApplicationEvent;

        void SuppressForAllThreads<T>() where T : ApplicationEvent;

        void UnsuppressForAllThreads<T>() where T : ApplicationEvent;
    }
}
