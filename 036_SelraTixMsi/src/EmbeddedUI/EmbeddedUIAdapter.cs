/*
 * Connects the Windows Installer embedded UI entry points to one static EmbeddedUI instance.
 * Initialize wraps the native session handle, builds the UI and lets it decide whether setup
 * continues. ProcessMessage passes masked message types and optional records to that instance, and
 * Shutdown releases it. The static field is the only shared state: it is cleared on every failure
 * path and on shutdown, so later calls find no UI and return a neutral result. Exceptions never
 * leave these methods; they are written to the session log when a session exists.
 */
namespace SelraTix.Msi.EmbeddedUI
{
    using Microsoft.Deployment.WindowsInstaller;

    public static class EmbeddedUIAdapter
    {
        /// <summary>
        /// Numeric codes returned to the installer from Initialize; the value 1 is not used.
        /// </summary>
        private enum EmbeddedUIInitializeResult
        {
            Success = 0,
            UserExit = 2,
            Failure = 3
        };

        private static EmbeddedUI _uiInstance;

        public static int Initialize(int sessionHandle, int uiLevel)
        {
            Session session = null;

            try
            {
                session = Session.FromHandle(sessionHandle, false);
                _uiInstance = new EmbeddedUI();
            }
            catch (System.Exception exception)
            {
                Log(session, "Exception while loading embedded UI:", exception);
            }

            // Reaching this point without an instance means loading threw, so the installer gets
            // Failure without the UI's own Initialize being called.
            if (null == _uiInstance)
            {
                return (int)EmbeddedUIInitializeResult.Failure;
            }

            try
            {
                Interop.MsiInstallUILevel uiLevelConverted = (Interop.MsiInstallUILevel)uiLevel;

                // A false return from the UI is treated as the user quitting, and the instance is
                // dropped so later messages are not sent to a UI that declined to start.
                if (!_uiInstance.Initialize(session, uiLevelConverted))
                {
                    _uiInstance = null;
                    return (int)EmbeddedUIInitializeResult.UserExit;
                }

                return (int)EmbeddedUIInitializeResult.Success;
            }
            catch (System.Exception exception)
            {
                Log(session, "Exception thrown by embedded UI initialization:", exception);
            }

            // Reached only after an exception, so ProcessMessage and Shutdown never touch a UI
            // whose initialization did not finish.
            _uiInstance = null;
            return (int)EmbeddedUIInitializeResult.Failure;
        }

        public static int ProcessMessage(int messageType, int recordHandle)
        {
            if (null != _uiInstance)
            {
                try
                {
                    // A zero handle means the message has no record, so the UI receives null
                    // instead of a wrapper around an invalid handle.
                    using (Record record = (0 != recordHandle) ? Record.FromHandle(recordHandle, false) : null)
                    {
                        // The mask keeps only the top byte, e.g. 0x0A00001F becomes 0x0A000000,
                        // which is Progress; the low flag bits are dropped.
                        return (int)_uiInstance.ProcessMessage((Interop.MsiInstallMessage)(messageType & Interop.MessageTypeMask), record);
                    }
                }
                catch (System.Exception)
                {
                }
            }

            // 0 is returned when no UI is loaded or the UI threw while handling the message.
            return (int)Interop.MsiMessageResult.None;
        }

        public static void Shutdown()
        {
            if (null != _uiInstance)
            {
                try
                {
                    _uiInstance.Shutdown();
                }
                catch (System.Exception)
                {
                }

                // Cleared even when Shutdown threw, so a second Shutdown call does nothing.
                _uiInstance = null;
            }
        }

        private static void Log(Session session, string message, System.Exception exception)
        {
            // The cast to object makes this a plain reference test that skips any == overload on
            // Session.
            if (null != (object)session)
            {
                // Logging errors are swallowed so that reporting one exception cannot raise
                // another.
                try
                {
                    session.Log(message);
                    session.Log(exception.ToString());
                }
                catch (System.Exception)
                {
                }
            }
        }
    }
}
