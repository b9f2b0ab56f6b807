using Microsoft.Deployment.WindowsInstaller;
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace ExecutePowerShell
{
    public class CustomActions
    {
        public static StringBuilder OutputBuilder;

        [CustomAction]
        public static ActionResult ExecutePowerShell(Session session)
        {
            // A GUID file name keeps parallel or leftover runs from overwriting each other's
            // scripts.
            string filePath = Path.GetTempPath() + Guid.NewGuid().ToString() + ".ps1";
            try
            {
                session.Log("Begin ExecutePowerShell");

                // CustomActionData carries the script text that the setup package hands to this
                // action.
                var fileContents = session.CustomActionData.ToString();
                if (fileContents != null)
                {
                    File.WriteAllLines(filePath, new string[] { fileContents });
                }
                else
                {
                    session.Log("Registry file content is not set.");
                    return ActionResult.Failure;
                }

                session.Log("Executing processPowershell.exe -ExecutionPolicy Bypass -windowstyle hidden -File \"" + filePath + "\"");
                int status = RunProcess("Powershell.exe", "-ExecutionPolicy Bypass -windowstyle hidden -File \"" + filePath + "\"");

                session.Log("Finished executing processPowershell.exe -ExecutionPolicy Bypass -windowstyle hidden -File \"" + filePath + "\" with exit code:" + status);

                if (OutputBuilder != null)
                {
                    string output = OutputBuilder.ToString();
                    if (output != null && output != String.Empty)
                    {
                        session.Log(output);
                    }
                }

                // A nonzero exit code fails the step, but only after the output has been logged.
                if (status != 0)
                {
                    return ActionResult.Failure;
                }
            }
            catch (Exception ex)
            {
                session.Log("Error occured in ExecutePowerShell: " + ex.Message);
                return ActionResult.Failure;
            }
            finally
            {
                // This runs on every return path, including the failure returns and the catch, so
                // the temporary script is always removed once PowerShell has finished or failed.
                File.Delete(filePath);
            }

            session.Log("End ExecutePowerShell");
            return ActionResult.Success;
        }

        public static int RunProcess(string executable, string arguments)
        {
            // This is a static field that is replaced on each call, so ExecutePowerShell logs only
            // the output of the most recent run.
            OutputBuilder = new StringBuilder();

            ProcessStartInfo processInfo = new ProcessStartInfo();
            processInfo.CreateNoWindow = true;
            // Only standard output is captured. Standard error is not redirected, so it never
            // reaches the log.
            processInfo.RedirectStandardOutput = true;
            processInfo.RedirectStandardInput = true;
            processInfo.UseShellExecute = false;
            processInfo.Arguments = arguments;
            processInfo.FileName = executable;

            Process process = new Process();
            process.StartInfo = processInfo;
            process.EnableRaisingEvents = true;
            process.OutputDataReceived += new DataReceivedEventHandler(
              (sender, e) =>
              {
                  OutputBuilder.Append(e.Data);
              }
            );

            process.Start();
            process.BeginOutputReadLine();
            // The parameterless WaitForExit also waits until the redirected output has been fully
            // read, so OutputBuilder is complete before CancelOutputRead stops the event handler.
            process.WaitForExit();
            process.CancelOutputRead();

            return process.ExitCode;
        }
    }
}
