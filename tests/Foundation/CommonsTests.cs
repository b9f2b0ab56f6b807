using System.ComponentModel;
using SelraTix.Commons;
using SelraTix.Commons.Config;
using SelraTix.Commons.Events;
using SelraTix.Updates;
using Xunit;

namespace SelraTix.Tests.Foundation;

public class CommonsTests
{
    public class OrderEvent : ApplicationEvent
    {
        public OrderEvent(object source) : base(source) { }
    }

    public class DerivedOrderEvent : OrderEvent
    {
        public DerivedOrderEvent(object source) : base(source) { }
    }

    public class OrderListener : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public List<string> Calls { get; } = new();

        [EventListener(Event = typeof(OrderEvent), Priority = 1)]
        private void Low(OrderEvent e) => Calls.Add("low");

        [EventListener(Event = typeof(OrderEvent), Priority = 10)]
        private void High() => Calls.Add("high");
    }

    [Fact]
    public void EventBusDeliversByPriorityAndHonoursSuppression()
    {
        var listener = new OrderListener();
        DependencyManager.Register(listener);
        var manager = new ApplicationEventManager();
        manager.LoadEventListeners("SelraTix.Tests");

        Assert.Equal(2, manager.CountListeners<OrderEvent>());
        manager.PublishEvent(new DerivedOrderEvent(this));
        Assert.Equal(new[] { "high", "low" }, listener.Calls);

        manager.SuppressForAllThreads<OrderEvent>();
        manager.PublishEvent(new DerivedOrderEvent(this));
        Assert.Equal(2, listener.Calls.Count);

        manager.UnsuppressForAllThreads<OrderEvent>();
        var suppressingThread = new Thread(() =>
        {
            manager.SuppressEventForThread<DerivedOrderEvent>();
            manager.PublishEvent(new DerivedOrderEvent(this));
            manager.PublishEvent(new OrderEvent(this));
        });
        suppressingThread.Start();
        suppressingThread.Join();
        Assert.Equal(4, listener.Calls.Count);
        manager.PublishEvent(new DerivedOrderEvent(this));
        Assert.Equal(6, listener.Calls.Count);
    }

    private interface IShape { }
    private class Square : IShape { }
    private class Circle : IShape { }
    private class Triangle { }

    [Fact]
    public void DependencyManagerFindsByTypeAndByUniqueAssignableInstance()
    {
        var square = new Square();
        DependencyManager.Register(square);

        Assert.Same(square, DependencyManager.Find<Square>());
        Assert.Same(square, DependencyManager.Find<IShape>());
        Assert.Null(DependencyManager.Find<Triangle>());
        Assert.Throws<ArgumentException>(() => DependencyManager.Register(new Square()));

        DependencyManager.Register(new Circle());
        Assert.Throws<NotSupportedException>(() => DependencyManager.Find<IShape>());
        Assert.Equal(2, DependencyManager.FindAll<IShape>().Count());
    }

    [Fact]
    public void SettingsRoundTripThroughTheUserFileOverEmbeddedDefaults()
    {
        var appData = Directory.CreateTempSubdirectory().FullName;
        var previous = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", appData);
        try
        {
            var settings = new UpdatesSettings();
            // The embedded defaults disable updates, which also hides the update window.
            Assert.True(settings.DisableUpdates);
            Assert.True(settings.DoNotShowUpdateWindow);
            Assert.Null(settings.LastUpdateVersionShown);

            var shown = new DateTime(2026, 5, 4, 3, 2, 1);
            settings.LastUpdateVersionShown = "2.1.0";
            settings.LastUpdateShownDate = shown;
            settings.DoNotShowUpdateWindow = false;
            settings.Save();

            Assert.True(File.Exists(Path.Combine(appData, "SelraTix", "updates.config")));
            var reread = new UpdatesSettings();
            Assert.Equal("2.1.0", reread.LastUpdateVersionShown);
            Assert.Equal(shown, reread.LastUpdateShownDate);
            Assert.True(reread.DoNotShowUpdateWindow);
            Assert.True(reread.DisableUpdates);
        }
        finally
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", previous);
        }
    }

    [Fact]
    public void AFailedSettingsSaveKeepsTheSavedFile()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        var path = Path.Combine(folder, "settings.config");
        var serializer = new OnDiskAppSettingsSerializer();
        var settings = new AppSettingsXml();
        settings.Settings["Theme"] = "Dark";
        serializer.Write(path, settings);

        // A value whose type is not registered as known cannot be serialized.
        settings.Settings["LastVersion"] = new Version(2, 1);
        Assert.ThrowsAny<System.Runtime.Serialization.SerializationException>(() => serializer.Write(path, settings));

        Assert.Equal("Dark", serializer.Read(path).Settings["Theme"]);
        Directory.Delete(folder, true);
    }
}
