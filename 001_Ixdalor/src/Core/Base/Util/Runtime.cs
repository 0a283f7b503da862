/*
 * Utility queries about the running Unity platform and device, plus helpers that depend on them.
 * The platform checks feed the rest of the file: the device-ID getters and ExecCommand refuse to
 * work unless IsUnityEditorOrPCPlayer is true. Device IDs are generated once and then reused from
 * PlayerPrefs. ExecCommand runs an external program and returns its standard output, or null on
 * any failure.
 */
using System;

namespace Ixdalor.Core.Base.Util
{
    public class Runtime
    {
        /// <summary>
        /// True only for the Windows and macOS editors and standalone players; Linux and every
        /// mobile or console platform return false.
        /// </summary>
        public static bool IsUnityEditorOrPCPlayer()
        {
            return UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsEditor ||
				UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsPlayer ||
				UnityEngine.Application.platform == UnityEngine.RuntimePlatform.OSXEditor ||
				UnityEngine.Application.platform == UnityEngine.RuntimePlatform.OSXPlayer;
        }

        public static bool IsWindowsUnityEditorOrPCPlayer()
        {
            return UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsEditor ||
				UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsPlayer;
        }

        public static bool IsAndroid()
        {
            return UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android;
        }

        public static bool IsIOS()
        {
            return UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer;
        }

        /// <summary>
        /// A plain substring match on the device name, so any device whose name contains
        /// "Simulator" counts, whatever the platform.
        /// </summary>
        public static bool IsIOSSimulator()
        {
            return UnityEngine.SystemInfo.deviceName.IndexOf("Simulator") != -1;
        }

        public static bool IsNetworkAvailable()
        {
            // Only compares against NotReachable, so any carrier or local-network reachability
            // returns true.
            return UnityEngine.Application.internetReachability != UnityEngine.NetworkReachability.NotReachable;
        }

        public static bool IsRunnableInUnityEditor()
        {
            // Returns the negation of IsUnityEditorOrPCPlayer, so it is true on Android, iOS and
            // every other non-desktop platform.
            return !(IsUnityEditorOrPCPlayer());
        }

        public static void DumpEnv()
        {
            // All four log lines are skipped when debug logging is off, so the SystemInfo and
            // Screen values are only read when they will be printed.
            if (Common.MLog.isDebugLogEnabled())
            {
                Common.MLog.df("Env platform={0}, deviceName={1}, deviceModel={2}, deviceType={3}, operatingSystem={4}, systemMemorySize={5}",
                               UnityEngine.Application.platform.ToString(), UnityEngine.SystemInfo.deviceName, UnityEngine.SystemInfo.deviceModel, UnityEngine.SystemInfo.deviceType, UnityEngine.SystemInfo.operatingSystem, UnityEngine.SystemInfo.systemMemorySize);
                Common.MLog.df("Env graphicsgraphicsDeviceName={0}, graphicsDeviceVendor={1}, graphicsDeviceVendorID={2}, graphicsDeviceVersion={3}",
                               UnityEngine.SystemInfo.graphicsDeviceName, UnityEngine.SystemInfo.graphicsDeviceVendor, UnityEngine.SystemInfo.graphicsDeviceVendorID, UnityEngine.SystemInfo.graphicsDeviceVersion);
                Common.MLog.df("TimeZoneStandardName={0}, DaylightName={1}", TimeZone.CurrentTimeZone.StandardName, TimeZone.CurrentTimeZone.DaylightName);
                Common.MLog.df("Screen Screen.height={0}, Screen.width={1}, dpi={2}, orientation={3}",
                               UnityEngine.Screen.height, UnityEngine.Screen.width, UnityEngine.Screen.dpi, UnityEngine.Screen.orientation);
            }
        }

        public static string GetDUID()
        {
            // Outside the editor or a desktop player this throws instead of returning an ID.
            if (IsUnityEditorOrPCPlayer())
            {
                string duid = UnityEngine.PlayerPrefs.GetString("EDITOR_DUID_KEY_NAME");
                // On first use the key is missing and GetString yields an empty string, so a new
                // GUID is made and saved. Later calls and runs return that stored value.
                if (string.IsNullOrEmpty(duid))
                {
                    duid = GetGUID();
                    UnityEngine.PlayerPrefs.SetString("EDITOR_DUID_KEY_NAME", duid);
                    UnityEngine.PlayerPrefs.Save();
                }
                return duid;
            }
            else
            {
                throw new Exception("Illegal state exception in development.");
            }
        }

        public static string GetHashDeviceId()
        {
            if (IsUnityEditorOrPCPlayer())
            {
                string deviceId = UnityEngine.PlayerPrefs.GetString("EDITOR_DEVICE_ID");
                if (string.IsNullOrEmpty(deviceId))
                {
                    // Uses a fresh GUID, not the one GetDUID stores, so the two IDs are unrelated;
                    // the result is 40 lowercase hex characters.
                    deviceId = SHA1Util.GetSHA1Hex(GetGUID());
                    UnityEngine.PlayerPrefs.SetString("EDITOR_DEVICE_ID", deviceId);
                    UnityEngine.PlayerPrefs.Save();
                }
                return deviceId;
            }
            else
            {
                throw new Exception("Illegal state exception in development.");
            }
        }

        public static string GetGUID()
        {
            return Guid.NewGuid().ToString();
        }

        public static Type GetTypeInAllAssemblies(string typeName)
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            Type type = null;
            // Assemblies are searched in load order and the first match wins; typeName must be
            // namespace-qualified, and null is returned when no assembly has it.
            foreach (var asm in assemblies)
            {
                type = asm.GetType(typeName);
                if (type != null)
                {
                    break;
                }
            }
            return type;
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <returns>The command.</returns>
        /// <param name="appPath">Application path.</param>
        /// <param name="args">Arguments.</param>
        /// <param name="workingDir">Working dir.</param>
        public static string ExecCommand(string appPath, string args, string workingDir)
        {
            // Returns null on mobile and other platforms without starting a process.
            if (!IsUnityEditorOrPCPlayer())
            {
                return null;
            }

            var serverProcInfo = new System.Diagnostics.ProcessStartInfo();
            if (!string.IsNullOrEmpty(appPath))
            {
                serverProcInfo.FileName = appPath;
            }
            else
            {
                Common.MLog.e("ExecCommand failed: app is null.");
                return null;
            }

            if (!string.IsNullOrEmpty(args))
            {
                serverProcInfo.Arguments = args;
            }

            if (!string.IsNullOrEmpty(workingDir))
            {
                serverProcInfo.WorkingDirectory = workingDir;
            }

            serverProcInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
            // Output capture needs UseShellExecute false; the window settings keep a console from
            // showing.
            serverProcInfo.RedirectStandardOutput = true;
            serverProcInfo.RedirectStandardError = true;
            serverProcInfo.RedirectStandardInput = false;
            serverProcInfo.UseShellExecute = false;
            serverProcInfo.CreateNoWindow = true;

            string ret = null;
            try
            {
                var proc = System.Diagnostics.Process.Start(serverProcInfo);
                var stderrBuilder = new System.Text.StringBuilder();
                // Stderr is collected asynchronously on another thread while stdout is read on
                // this one. Reading both synchronously could block once the unread pipe fills. The
                // lock guards the builder between the event thread and the read below.
                proc.ErrorDataReceived += (sender, ev) =>
                {
                    if (ev.Data != null)
                    {
                        lock (stderrBuilder)
                        {
                            stderrBuilder.AppendLine(ev.Data);
                        }
                    }
                };
                proc.BeginErrorReadLine();
                // Blocks until the process closes its stdout.
                string stdout = proc.StandardOutput.ReadToEnd();
                // The parameterless WaitForExit also waits for the asynchronous stderr events to
                // finish, so stderrBuilder is complete before it is read.
                proc.WaitForExit();
                string stderr;
                lock (stderrBuilder)
                {
                    stderr = stderrBuilder.ToString();
                }
                Common.MLog.i("STDOUT : " + stdout);
                Common.MLog.i("STDERR : " + stderr);
                Common.MLog.i("CURRENT DIR" + System.IO.Directory.GetCurrentDirectory());
                proc.WaitForExit();
                // A non-zero exit code returns null even if stdout had content, so callers see
                // failure, a missing app and an exception all as null.
                if (proc.ExitCode != 0)
                {
                    Common.MLog.e("ExecCommand failed: " + appPath + " " + args);
                    return null;
                }
                ret = stdout;
                proc.Close();
            }
            catch (Exception e)
            {
                Common.MLog.ex(e);
                return null;
            }
            return ret;
        }
    }
}
