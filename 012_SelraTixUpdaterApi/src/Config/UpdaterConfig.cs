/*
 * Gathers the updater's INI settings: one file path beside the running program, shared by six
 * section objects that each read their own section of it. Building the sections reads no value
 * from App, LatestVersionDescriptor, Scheduling, Logging or Notifications; those are read only
 * when a property is accessed.
 */
using System;
using System.IO;

namespace SelraTix.Updater.Api.Config
{
    public class UpdaterConfig
    {
        private readonly string _filePath;

        private readonly General _general;
        private readonly App _app;
        private readonly LatestVersionDescriptor _latestVersionDescriptor;
        private readonly Scheduling _scheduling;
        private readonly Logging _logging;
        private readonly Notifications _notifications;

        public UpdaterConfig()
        {
            // BaseDirectory is the running program's folder, so every process that builds an
            // UpdaterConfig reads SelraTix.Updater.ini from its own folder. That includes
            // UpdaterResult.ReadFromLog.
            _filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SelraTix.Updater.ini");

            _general = new General(_filePath);
            _app = new App(_filePath);
            _latestVersionDescriptor = new LatestVersionDescriptor(_filePath);
            _scheduling = new Scheduling(_filePath);
            _logging = new Logging(_filePath);
            _notifications = new Notifications(_filePath);
        }

        public string FilePath
        {
            get { return _filePath; }
        }

        /// <summary>
        /// The older "General" section (Id, AppName, AppPublisher, AppVersion, AppLogo); current files hold
        /// the same data in the App section.
        /// </summary>
        public General General
        {
            get { return _general; }
        }

        public App App
        {
            get { return _app; }
        }

        public LatestVersionDescriptor LatestVersionDescriptor
        { 
            get { return _latestVersionDescriptor; }
        }

        public Scheduling Scheduling
        {
            get { return _scheduling; }
        }

        public Logging Logging
        {
            get { return _logging; }
        }

        public Notifications Notifications
        {
            get { return _notifications; }
        }
    }
}
