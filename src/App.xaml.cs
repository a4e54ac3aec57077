/*
 * Runs the application as a single instance, starts a background update check and keeps user
 * settings in step across versions and exits. A named mutex decides whether this process is the
 * first one; a second launch brings the first window forward and shuts itself down. The first
 * instance downloads an XML product description, compares its build number with the entry
 * assembly's file build, and on the UI dispatcher offers to download and start a newer installer
 * before shutting down. After a successful check, IsExpired compares a fixed date with the clock
 * and queues a shutdown when that date has passed. A static flag stops update checks from
 * overlapping.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using System.Xml;
using System.IO;
using System.Reflection;
using MethodInvoker = System.Windows.Forms.MethodInvoker;

namespace GeoTagRemover
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Year, month and day that IsExpired combines into the expiry date.
        /// </summary>
        const int EXPIR_Y = 2017;
        const int EXPIR_M = 1;
        const int EXPIR_D = 1;

        /// <summary>
        /// Kept in a field so the owned mutex stays referenced for as long as the app runs.
        /// </summary>
        private Mutex mutex;
        /// <summary>
        /// Set before the worker starts and cleared at the end of DoWork, including after a caught
        /// exception, so only one check runs at a time.
        /// </summary>
        private static bool UpdateCheckInProgress;
        /// <summary>
        /// Backing field for ResetSettingsOnExit, which is read when the application exits.
        /// </summary>
        private static bool resetSettings;

        public static bool ResetSettingsOnExit
        {
            get { return resetSettings; }
            set { resetSettings = value; }
        }

        // When application is launched make sure only one instance runs
        // Start update check
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            FireUpThisApp(StringDecoder.Decode("")); // App name
        }

        private void FireUpThisApp(string appName)
        {
            // Check if the app is already running.  if so, bring it to the front and exit
            string productName = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).ProductName;

            bool createdNew;
            // The mutex is requested as initially owned; createdNew is false when another process
            // already holds a mutex with this name.
            mutex = new Mutex(true, appName, out createdNew);
            if (createdNew)
            {
                // Ready to go.  Check for app updates
                CheckForUpdate();

                // Update settings if need be
                if (GeoTagRemover.Properties.Settings.Default.FirstRun)
                {
                    // Upgrade pulls values from a previous version's stored settings; FirstRun is
                    // then cleared and saved so this happens only once.
                    GeoTagRemover.Properties.Settings.Default.Upgrade();
                    GeoTagRemover.Properties.Settings.Default.FirstRun = false; 
                    GeoTagRemover.Properties.Settings.Default.Save();
                }
            }
            else
            {
                IntPtr mainWindowHandle;
                // The window is found by its title, taken to be the product name; if none matches,
                // nothing is focused but this instance still exits.
                if (IntPtr.Zero != (mainWindowHandle = WinAPI.FindWindowByCaption(IntPtr.Zero, productName)))
                {
                    WinAPI.SetForegroundWindow(mainWindowHandle);
                    if (WinAPI.IsIconic(mainWindowHandle))
                    {
                        // Called only for a minimized window, so the window is restored as well as
                        // brought forward.
                        WinAPI.ShowWindow(mainWindowHandle, 9);
                    }
                }

                Shutdown();
            }
        }

        /// <summary>
        /// Returns true once the current local time is later than the expiry date. The hide,
        /// message, process start and shutdown are queued with BeginInvoke, so the caller gets the
        /// result before that UI work runs.
        /// </summary>
        public bool IsExpired()
        {
            DateTime ExpireDate = new DateTime(EXPIR_Y, EXPIR_M, EXPIR_D);
            // A negative result means the expiry date is earlier than now; an exact match does not
            // count as expired.
            bool expired = DateTime.Compare(ExpireDate, DateTime.Now) < 0;
            if (expired)
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (MethodInvoker)delegate
                {
                    string productName = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).ProductName;
                    // MainWindow can be null if expiry is detected before any window exists.
                    if (null != Application.Current.MainWindow)
                        Application.Current.MainWindow.Hide();

                    string intro = String.Format(StringDecoder.Decode(""), productName);
                    MsgBox.Show(intro, System.Drawing.SystemIcons.Hand);

                    Process.Start(StringDecoder.Decode(""));
                    Shutdown();
                });
            }

            return expired;
        }

        public static void CheckForUpdate()
        {
            if (UpdateCheckInProgress) return;

            UpdateCheckInProgress = true;
            BackgroundWorker CheckUpdateWorker = new BackgroundWorker();

            CheckUpdateWorker.DoWork += CheckUpdateWorker_DoWork;

            CheckUpdateWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on a worker thread, and all UI work goes through Dispatcher.Invoke, which blocks
        /// the worker until the dialog is closed.
        /// </summary>
        private static void CheckUpdateWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // FileBuildPart is the third field of the file version, e.g. 345 for version
                // 1.2.345.0.
                int iBuild = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).FileBuildPart;

                Hashtable productInfo = GetLatestProductInfo();
                // An empty table means the download or parse failed, because GetLatestProductInfo
                // swallows its errors.
                if (productInfo.Count > 0)
                {
                    // Both keys must be present before anything else happens, and this includes
                    // the expiry check further down. If the build value is not an integer,
                    // int.Parse throws into the catch below. Example: local build 345 and remote
                    // "346" give 345 < 346, so the user is prompted.
                    if (productInfo[StringDecoder.Decode("gűɪͮѥ")] != null && productInfo[StringDecoder.Decode("")] != null)
                    {
                        // We've successfully retrieved things, otherwise don't do anything
                        int iBuildNum = int.Parse((string)productInfo[StringDecoder.Decode("gűɪͮѥ")]);
                        if (iBuild < iBuildNum)
                        {
                            // Bugger.  Need an update.
                            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                (MethodInvoker)delegate()
                                {
                                    // Alert USER!
                                    string productName = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).ProductName;
                                    string msgText = String.Format(StringDecoder.Decode(""), productName);
                                    MessageBoxResult result = MsgBox.Show(msgText, System.Drawing.SystemIcons.Question);
                                    if (MessageBoxResult.Yes == result)
                                    {
                                        string tempFolder = Path.GetTempPath();

                                        // Press on, no matter what.
                                        String sDownloadTo = Path.Combine(tempFolder, productName + StringDecoder.Decode("") + iBuildNum + StringDecoder.Decode(",ĪɆ͚ф"));
                                        // This runs synchronously on the UI thread inside Invoke,
                                        // so the download finishes or fails before the shutdown
                                        // below.
                                        DownloadFile((string)productInfo[StringDecoder.Decode("")], sDownloadTo);
                                    }
                                    // Shuts down whether or not the user accepted, so an outdated
                                    // build never continues past this prompt.
                                    System.Windows.Application.Current.Shutdown();

                                });
                        }

                        ((App)Application.Current).IsExpired();
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures here are only traced; the user sees no message.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new MethodInvoker(delegate()
                        {
                            string message = ex.InnerException == null ? ex.Message : ex.InnerException.Message;
                            Trace.WriteLine(message);
                        }));
            }

            // Reached after success or after a caught error, so a later CheckForUpdate can start a
            // new check.
            UpdateCheckInProgress = false;
        }

        static void DownloadFile(string FileURL, string DestPath)
        {
            try
            {
                // For whatever reason, DownloadFile always fails.  Go figure.
                WebClient w = new WebClient();
                // The whole file is read into memory, written to DestPath (replacing any existing
                // file there) and then started through the shell.
                byte[] arr = w.DownloadData(FileURL);
                File.WriteAllBytes(DestPath, arr);

                Process.Start(DestPath);
            }
            catch (Exception ex)
            {
                // Download errors are traced and shown to the user; the caller still shuts down
                // afterwards.
                Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new MethodInvoker(delegate()
                        {
                            string message = ex.InnerException == null ? ex.Message : ex.InnerException.Message;
                            Trace.WriteLine(message);
                            MsgBox.Show(message, System.Drawing.SystemIcons.Error);
                        }));
            }
        }

        private void Application_Exited(object sender, ExitEventArgs e)
        {
            if (ResetSettingsOnExit)
            {
                // FirstRun is forced to false after the reset so the next launch skips the Upgrade
                // step and doesn't restore older values.
                GeoTagRemover.Properties.Settings.Default.Reset();
                GeoTagRemover.Properties.Settings.Default.FirstRun = false;
            }
            // Settings are saved on every exit, so changes made during the session persist.
            GeoTagRemover.Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Return a hashtable of the child elements of the first non-empty product info section
        /// </summary>
        public static Hashtable GetLatestProductInfo()
        {
            // Returned even when the download or parse fails, so callers get an empty table rather
            // than an exception.
            Hashtable configSection = new Hashtable();
            try
            {
                WebClient w = new WebClient();
                byte[] pInfo = w.DownloadData(StringDecoder.Decode(""));

                using (MemoryStream rsrcStream = new MemoryStream(pInfo))
                {
                    XmlDocument doc = new XmlDocument();
                    // A null resolver stops the loader from fetching external resources such as
                    // DTDs.
                    doc.XmlResolver = null;
                    doc.Load(rsrcStream);
                    XmlNodeList elemList = doc.GetElementsByTagName(StringDecoder.Decode(""));

                    if (null == elemList) return configSection;

                    for (int i = 0; i < elemList.Count; i++)
                    {
                        XmlElement xElem = (XmlElement)elemList[i];
                        foreach (XmlElement xElemChild in xElem.ChildNodes)
                        {
                            // A later child with the same name overwrites an earlier one, and each
                            // value stored is the element's inner text.
                            configSection[xElemChild.Name] = xElemChild.InnerText;
                        }
                        // Sections that yield no entries are skipped. Example: if the first
                        // section has no children and the second has two, the table holds those
                        // two.
                        if (configSection.Count > 0) break;
                    }
                }
            }
            catch (Exception)
            {
            }

            return configSection;
        }
    }

}
