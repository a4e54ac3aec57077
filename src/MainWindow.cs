/*
 * Scans a folder of JPEG files on a background worker, removes EXIF property items with ids 0
 * through 26 from each image, and then either only counts the affected files (test run) or backs
 * up each original and writes the stripped image in its place. The constructor loads saved
 * settings into the controls, and SaveSettings writes them back on start and on closing. The start
 * handler captures the chosen folder and builds a worker whose loop calls ProcessJPGFile for each
 * file, fills two result lists and sends UI updates through Dispatcher.Invoke. DisplayFilesList
 * then builds the summary. The Stopped, Cancelled and WorkerBusy flags link the stop button,
 * window closing and the worker loop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using forms=System.Windows.Forms;

namespace GeoTagRemover
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Set from the text box by buttonProc_Click before the worker starts, and read on the
        /// worker thread by ProcessJPGFile as the root for the per-source-folder backup subfolders.
        /// </summary>
        string BackupFolder;

        /// <summary>
        /// A new worker is created on each start, and the stop button sets this back to null.
        /// </summary>
        BackgroundWorker worker;

        bool Cancelled;                 // used to hide window on cancelling
        /// <summary>
        /// Is true only while Directory.GetFiles runs on the worker and is reset before the
        /// per-file loop. OnClosing therefore calls CancelAsync only during the search, and
        /// otherwise relies on the Cancelled flag being checked in the loop.
        /// </summary>
        bool WorkerBusy;                // used to cancel background work at closing
        bool RunTest;                   // set to true for testing
        bool SettingsLoaded;            // setting load completed

        /// <summary>
        /// Both lists are filled on the worker thread, cleared at each start, and read on the UI
        /// thread by DisplayFilesList after the loop ends.
        /// </summary>
        List<string> FilesProcessed;    // List of file processed
        List<string> ErrReadingFiles;   // List of file reading error file

        /// <summary>
        /// Set by the stop button. The worker loop breaks on it, and the log box is then kept
        /// hidden after the run.
        /// </summary>
        bool Stopped;

        public MainWindow()
        {
            InitializeComponent();

            // The replaced range spans from Title.Length+6 to Title.Length+17 symbols past the
            // paragraph start, so "RRVER" is replaced only if it lies inside that span. For
            // example, with a 13-character title the range covers offsets 19 to 30, so the welcome
            // text must keep the placeholder at that distance from the title length.
            Loaded += delegate
            {
                // display version number in welcome screen

                var paragraphStart = LogParagraph.ContentStart;
                var versionStart = paragraphStart.GetPositionAtOffset(Title.Length + 6);
                var versionEnd = paragraphStart.GetPositionAtOffset(Title.Length + 17);
                var versionRange = new TextRange(versionStart, versionEnd);
                versionRange.Text = versionRange.Text.Replace("RRVER",
                    FileVersionInfo.GetVersionInfo(
                        Assembly.GetEntryAssembly().Location).ProductVersion);
            };

            FilesProcessed = new List<string>();
            ErrReadingFiles = new List<string>();

            // Load settings
            ImagesFolderTextBox.Text = GeoTagRemover.Properties.Settings.Default.ImagesFolder;
            BackupFolderTextBox.Text = GeoTagRemover.Properties.Settings.Default.BackupFolder;

            // An empty saved value falls back to a "RemoverBackup/" folder under the user's
            // Personal (documents) folder.
            if (BackupFolderTextBox.Text == string.Empty)
            {
                var personalFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                BackupFolderTextBox.Text = Path.Combine(personalFolder,"RemoverBackup/");
            }

            IncludeSubFoldersCheckBox.IsChecked = GeoTagRemover.Properties.Settings.Default.IncludeSubFolders;
            TestRunCheckBox.IsChecked = GeoTagRemover.Properties.Settings.Default.TestRun;
            // Uses the encoding written by SaveSettings: 1 selects the desktop, 2 the custom
            // folder, and 0 or any other value the pictures folder.
            switch (GeoTagRemover.Properties.Settings.Default.FolderOption)
            {
                case 1:
                    DesktopRadio.IsChecked = true;
                    break;
                case 2:
                    CustomFolderRadio.IsChecked = true;
                    break;
                default:
                    PicturesRadio.IsChecked = true;
                    break;
            }

            // DisplayCurrentOption does nothing until this flag is set, so any call made while the
            // controls are still being filled is ignored. The explicit call below then applies the
            // loaded state once.
            SettingsLoaded = true;
            DisplayCurrentOption();
        }

        /// <summary>
        /// Display Current Option
        /// </summary>
        /// 
        void DisplayCurrentOption()
        {
            if (SettingsLoaded)
            {
                // IsChecked is a nullable bool, so comparing it with true treats null as
                // unchecked. The folder box and its browse button are usable only when the custom
                // folder option is chosen.
                ImagesFolderTextBox.IsEnabled =
                    BrowseImagesButton.IsEnabled = CustomFolderRadio.IsChecked == true;

                StartButton.Content = (TestRunCheckBox.IsChecked == true) ? "Run Test" : "Remove GeoTag";
            }
        }

        /// <summary>
        /// Save Settings
        /// </summary>
        /// 
        void SaveSettings()
        {
            GeoTagRemover.Properties.Settings.Default.BackupFolder = BackupFolderTextBox.Text;

            GeoTagRemover.Properties.Settings.Default.ImagesFolder = ImagesFolderTextBox.Text;

            GeoTagRemover.Properties.Settings.Default.IncludeSubFolders = IncludeSubFoldersCheckBox.IsChecked == true;

            GeoTagRemover.Properties.Settings.Default.TestRun = TestRunCheckBox.IsChecked == true;

            // Pictures is stored as 0, desktop as 1 and anything else (the custom folder) as 2,
            // which the constructor's switch reads back.
            GeoTagRemover.Properties.Settings.Default.FolderOption = (PicturesRadio.IsChecked == true) ? 0 : ((DesktopRadio.IsChecked == true) ? 1 : 2);

            GeoTagRemover.Properties.Settings.Default.Save();
        }

        /// <summary>
        /// user closing with busy or error
        /// </summary>
        /// <param name="e"></param>
        /// 
        protected override void OnClosing(CancelEventArgs e)
        {
            // Settings are saved on every close attempt, including attempts that end up cancelled
            // below.
            Cursor = Cursors.Wait;

            this.SaveSettings();

            // During the file search, cancellation is requested and the close goes ahead.
            // Otherwise Cancelled tells a running worker loop to close the window itself.
            if (WorkerBusy)
            {
                // cancel worker
                worker.CancelAsync();
            }
            else
            {
                Cancelled = true;

                // A visible progress indicator means a run is under way, so this close is refused
                // and the window is only hidden. When the worker then calls Close through the
                // dispatcher, the hidden window makes IsVisible false, so the second attempt is
                // not cancelled.
                if (ProgressIndicator.IsVisible)
                    e.Cancel = true;
            }

            // Hiding the window right away gives immediate feedback while a cancelled worker is
            // still finishing its current file.
            Visibility = Visibility.Hidden;

            base.OnClosing(e);
        }

        /// <summary>
        /// Select Backup Folder using FolderBrowserDialog
        /// </summary>
        /// 
        void buttonBkpFolder_Click(object sender, RoutedEventArgs e)
        {
            forms.FolderBrowserDialog ofbd = new forms.FolderBrowserDialog();
            ofbd.Description = "Backup Folder";
            // The dialog opens at the current path, and the text box changes only when the user
            // confirms with OK.
            ofbd.SelectedPath = BackupFolderTextBox.Text;

            if (ofbd.ShowDialog() == forms.DialogResult.OK)
                BackupFolderTextBox.Text = ofbd.SelectedPath;
        }

        /// <summary>
        /// Select Images Folder using FolderBrowserDialog
        /// </summary>
        /// 
        void buttonImgFolder_Click(object sender, RoutedEventArgs e)
        {
            forms.FolderBrowserDialog ofbd = new forms.FolderBrowserDialog();
            ofbd.Description = "Images Folder";
            ofbd.SelectedPath = ImagesFolderTextBox.Text;

            if (ofbd.ShowDialog() == forms.DialogResult.OK)
                ImagesFolderTextBox.Text = ofbd.SelectedPath;
        }

        /// <summary>
        /// Execute processing
        /// </summary>
        /// 
        void buttonProc_Click(object sender, RoutedEventArgs e)
        {
            // The worker reads IncludeSubFolders from Settings.Default rather than from the
            // checkbox, so the settings must be saved before the run starts.
            SaveSettings();

            // Create a backup folder if it does not exist
            BackupFolder = BackupFolderTextBox.Text;
            // If the backup folder cannot be prepared, the run stops before any controls change or
            // any worker is created.
            try
            {
                if (!Directory.Exists(BackupFolder))
                    Directory.CreateDirectory(BackupFolder);
            }
            catch (Exception)
            {
                MessageBox.Show("Error in preparing backup folder !", this.Title);

                // abort execution
                return;
            }

            // The test-mode flag is captured once here, so changing the checkbox during a run does
            // not change how files are handled or how the summary is worded.
            RunTest = TestRunCheckBox.IsChecked == true;

            SaveSettings();

            // Per-run results and the stop flag are reset so that the summary reflects only this
            // run.
            FilesProcessed.Clear();
            ErrReadingFiles.Clear();
            Stopped = false;

            DisplayWorkingControls();
            
            // The folder is resolved on the UI thread and captured by the worker closure.
            string folder;
            if (DesktopRadio.IsChecked == true)
                folder = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            else if (CustomFolderRadio.IsChecked == true)
                folder = ImagesFolderTextBox.Text;
            else
                folder = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);

            worker = new BackgroundWorker();

            worker.DoWork += delegate(object workSender, DoWorkEventArgs workArgs)
            {
                try
                {
                    WorkerBusy = true;

                    long nTotalProcessed = 0;
                    SearchOption recursionOption;
                    recursionOption = (GeoTagRemover.Properties.Settings.Default.IncludeSubFolders)? SearchOption.AllDirectories:SearchOption.TopDirectoryOnly;
                    // The pattern matches any extension beginning with "jp", such as .jpg and
                    // .jpeg. An exception thrown while searching is caught by the outer catch
                    // below, which restores the controls and shows the message.
                    string[] files = Directory.GetFiles(folder, "*.jp*", recursionOption);
                    WorkerBusy = false;

                    foreach (var fileJPG in files)
                    {
                        // CancellationPending is checked before Stopped. After CancelAsync, the
                        // loop therefore returns at its next file without showing a summary.
                        if (((BackgroundWorker)workSender).CancellationPending)
                            return;

                        if (Stopped)
                            break;

                        // Cancelled is set by OnClosing when no search was running. The window is
                        // closed from the UI thread and the worker exits.
                        if (Cancelled)
                        {
                            Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                              (forms.MethodInvoker)delegate
                                              {
                                                  Close();
                                              }
                                              );
                            return;
                        }
                        
                        // Uses integer division after incrementing the count. For example, the 3rd
                        // of 8 files gives 300/8 = 37, and the last file always gives 100. The
                        // array is non-empty inside the loop, so the divisor is never zero.
                        long percent = (100 * (++nTotalProcessed)) / files.LongLength;

                        try
                        {
                            // Returns true when the image had items in the removed id range and,
                            // outside test runs, was backed up and rewritten. It returns false
                            // when there were none.
                            if (ProcessJPGFile(fileJPG, percent))
                            {
                                FilesProcessed.Add(fileJPG);
                            }
                        }
                        catch (Exception readError)
                        {
                            // Any exception while handling one file, including backup or move
                            // failures, is logged and records the file as an error, and the loop
                            // moves on to the next file.
                            Trace.WriteLine("Exception reading=" + fileJPG + "#" + readError.ToString());    
                            ErrReadingFiles.Add(fileJPG);
                        }
                    }

                    // Closes the window if closing was requested during the last file. Otherwise
                    // the summary is shown.
                    Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                      (forms.MethodInvoker)delegate
                                      {
                                          if (Cancelled)
                                              Close();
                                          else
                                              DisplayFilesList(files);
                                      }
                                      );

                    // The log box stays hidden after a stop, because the stop button has already
                    // restored the options view.
                    Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                      (forms.MethodInvoker)delegate
                                      {
                                          if (!Stopped)
                                              LogRichTextBox.Visibility = Visibility.Visible;
                                      }
                                      );
                }
                catch (Exception ex)
                {
                    // Reached for errors outside the per-file try, such as a failed file search.
                    // It restores the options view and reports the message.
                    Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                      (forms.MethodInvoker)delegate
                                      {
                                          DisplayCompletedControls();
                                          MessageBox.Show(ex.Message, this.Title);
                                      }
                                        );
                }
            };
            // This must be set before CancelAsync is called; otherwise BackgroundWorker throws
            // InvalidOperationException.
            worker.WorkerSupportsCancellation = true;
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Update control
        /// </summary>
        /// 
        void DisplayWorkingControls()
        {
            // Hides the start button and folder options, locks the folder inputs and shows the
            // stop button and progress. OnClosing uses the progress indicator's visibility to
            // detect a run in progress.
            StartButton.Visibility = FolderOptionsPanel.Visibility = Visibility.Collapsed;
            ImagesFolderTextBox.IsEnabled = BackupFolderTextBox.IsEnabled = false;
            BrowseImagesButton.IsEnabled = BrowseBackupButton.IsEnabled = false;
            StatusViewer.Content = "Searching for images...";
            ProgressLabel.Visibility = Visibility.Visible;
            StopButton.Visibility = StatusViewer.Visibility = ProgressIndicator.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Reverses DisplayWorkingControls and also hides the log box. It is called after a stop,
        /// after a worker error and when returning from the results.
        /// </summary>
        void DisplayCompletedControls()
        {
            StartButton.Visibility = FolderOptionsPanel.Visibility = Visibility.Visible;
            ImagesFolderTextBox.IsEnabled = BackupFolderTextBox.IsEnabled = true;
            BrowseImagesButton.IsEnabled = BrowseBackupButton.IsEnabled = true;
            StopButton.Visibility = StatusViewer.Visibility = ProgressIndicator.Visibility = Visibility.Collapsed;
            ProgressLabel.Visibility = LogRichTextBox.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Display Files List
        /// </summary>
        /// 
        void DisplayFilesList(string[] files)
        {
            // Hides the progress widgets but leaves StatusViewer visible for the summary.
            // SizeToContent lets the window grow to fit the list.
            ProgressLabel.Visibility = Visibility.Collapsed;
            ProgressIndicator.Visibility = StopButton.Visibility = Visibility.Collapsed;
            SizeToContent = SizeToContent.WidthAndHeight;

            long nTotalFiles = files.LongLength;
            long nTotalOkProcessed = FilesProcessed.Count;
            long nReadingErrFiles = ErrReadingFiles.Count;

            string sFilesList = string.Empty;
            // In test mode, errors do not change the headline. For example, 10 files with 3 tagged
            // give "3 of 10 files have GeoTag."
            if (RunTest)
            {
                if (0 == nTotalFiles)
                {
                    sFilesList = "No images found...";
                }
                else if (0 == nTotalOkProcessed)
                {
                    sFilesList = (1 == nTotalFiles) ? "The only file has no GeoTag."
                    : string.Format("None of the {0} files has GeoTag.", nTotalFiles);
                }
                else if (1 == nTotalOkProcessed)
                {
                    sFilesList = "1 of " + nTotalFiles + " files has GeoTag.";
                }
                else
                {
                    sFilesList = "" + nTotalOkProcessed + " of " + nTotalFiles + " files have GeoTag.";
                }
            }
            else
            {
                // Checks are made in this order: no files; nothing processed and no errors; every
                // file failed; one file processed; otherwise a count. For example, 5 files with 2
                // errors and none processed skip the first four branches and give "0 of 5 files
                // were processed correctly."
                if (0 == nTotalFiles) 
                {
                    sFilesList = "No images found...";
                }
                else if (0 == nTotalOkProcessed && 0 == nReadingErrFiles)
                {
                    sFilesList = (1 == nTotalFiles) ? "The only file has no GeoTag."
                    : string.Format("None of the {0} files has GeoTag.", nTotalFiles);
                }
                else if (nTotalFiles == nReadingErrFiles)
                {
                    sFilesList = (1 == nTotalFiles) ? "The only file was not processed correctly.Because of unexpected error." 
                    : string.Format("All {0} files could NOT be processed correctly.Because of unexpected error.", nTotalFiles);
                }
                else if (1 == nTotalOkProcessed)
                {
                    sFilesList = "1 of " + nTotalFiles + " files were processed correctly.";
                }
                else
                {
                    sFilesList = "" + nTotalOkProcessed + " of " + nTotalFiles + " files were processed correctly.";
                }
            }

            // Each processed path is appended on its own line under the headline.
            foreach (var item in FilesProcessed)
            { sFilesList += "\r\n - " + item; }

            if (nReadingErrFiles > 0)
            {
                string sErrList = "These files could NOT be processed because of unexpected error :";
                foreach (var item in ErrReadingFiles)
                { sErrList += "\r\n - " + item; }

                // The error list is placed before the summary, separated by a blank line.
                sFilesList = sErrList + "\r\n\r\n" + sFilesList;
            }

            StatusViewer.Content = sFilesList;
        }

        /// <summary>
        /// Process a File
        /// </summary>
        /// 
        bool ProcessJPGFile(string fileJPG, long percent)
        {
            // Invoke is synchronous, so the worker waits until the status text and progress value
            // are updated. The first call switches the bar from indeterminate mode to a
            // percentage.
            Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    (forms.MethodInvoker)delegate
                    {
                        StatusViewer.Content = fileJPG;
                        ProgressIndicator.IsIndeterminate = false;
                        ProgressIndicator.Value = percent;
                    }
                    );

            // GDI+ keeps the source file open until the bitmap is disposed, which is why every
            // path below disposes it before the original file is moved or overwritten.
            Bitmap image = new Bitmap(fileJPG);

            // PropertyItems returns a fresh array on each call. Comparing the counts before and
            // after removal shows whether any item was removed.
            int propertyCount = image.PropertyItems.Length;

            // remove gps exif data
            RemoveGpsTags(image);

            int remainingPropertyCount = image.PropertyItems.Length;

            // Check if the file has gps exif data and save it if it is so
            if (propertyCount == remainingPropertyCount)
            {
                image.Dispose();

                return false;
            }

            // A test run counts the file as tagged but leaves it untouched on disk.
            if (RunTest)
            {
                image.Dispose();

                return true;
            }

            // Save the exif-free image

            string nTempFile = Path.GetTempFileName();
            // The stripped image goes to a temporary file first. Disposing the bitmap afterwards
            // releases the lock on the original.
            image.Save(nTempFile);
            image.Dispose();

            string nExt = Path.GetExtension(fileJPG);
            string nFileBkp = GetBackupFileName(BackupFolder, fileJPG);

            if (File.Exists(nFileBkp))
            {
                // On a name collision, "^" is inserted before the extension. For example, a.jpg
                // becomes a^.jpg.
                nFileBkp = nFileBkp.Substring(0, nFileBkp.Length - nExt.Length) + "^" + nExt;
            }

            // Backup orginal file
            if (Directory.GetDirectoryRoot(fileJPG) == Directory.GetDirectoryRoot(nFileBkp))
                Directory.Move(fileJPG, nFileBkp);
            else
                File.Copy(fileJPG, nFileBkp, true);

            // Saving exif-free image
            if (Directory.GetDirectoryRoot(nTempFile) == Directory.GetDirectoryRoot(fileJPG))
                Directory.Move(nTempFile, fileJPG);
            else
            {
                File.Copy(nTempFile, fileJPG, true);
                File.Delete(nTempFile);
            }
            
            return true;

        }

        /// <summary>
        /// Backup file path inside the backup folder, named after the source folder
        /// </summary>
        /// 
        string GetBackupFileName(string backupFolder, string fileJPG)
        {
            // Turns the source directory into a single subfolder name under the backup root. After
            // the two decoded substrings are removed, each separator becomes '_', so a path such
            // as Photos\Trip becomes Photos_Trip. The subfolder is created on demand.
            string folder = Path.GetDirectoryName(fileJPG);
            string subFolder = folder.Replace(StringDecoder.Decode("^ŝ"), string.Empty);
            subFolder = subFolder.Replace(StringDecoder.Decode(";"), string.Empty).Replace(Path.DirectorySeparatorChar, '_').Replace(Path.AltDirectorySeparatorChar, '_');
            folder = Path.Combine(backupFolder, subFolder);

            if (!Directory.Exists(folder))
                Directory.CreateDirectory(folder);

            return Path.Combine(folder, Path.GetFileName(fileJPG));
        }

        /// <summary>
        /// Cancel Backgroundworker
        /// </summary>
        /// 
        void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Controls are restored immediately. Because CancellationPending is checked first in
            // the loop, the worker returns at its next file without posting a summary.
            Stopped = true;

            // cancel worker
            if (worker != null)
            {
                worker.CancelAsync();
                worker.Dispose();
                worker = null;
            }

            DisplayCompletedControls();
        }

        /// <summary>
        /// Display current option when test option changes
        /// </summary>
        /// 
        void testoption_Click(object sender, RoutedEventArgs e)
        {
              DisplayCurrentOption();
        }

        /// <summary>
        /// Remove GPS Exif information from image
        /// </summary>
        /// 
        static void RemoveGpsTags(Bitmap img)
        {

            // Iterates over the array returned by PropertyItems, so removing items from the bitmap
            // does not disturb the loop. Items with ids 0 through 26 are removed and all others
            // are kept.
            foreach (PropertyItem pitem in img.PropertyItems)
            {
                
                switch (pitem.Id)
                {
                    
                    case 0:
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                    case 9:
                    case 10:
                    case 11:
                    case 12:
                    case 13:
                    case 14:
                    case 15:
                    case 16:
                    case 17:
                    case 18:
                    case 19:
                    case 20:
                    case 21:
                    case 22:
                    case 23:
                    case 24:
                    case 25:
                    case 26:
                        img.RemovePropertyItem(pitem.Id);
                        break;
                    default:
                        break;
                }
                
            }
        }

        void noOpButton_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Option my picture folder
        /// Then open it in windows explorer
        /// </summary>
        /// 
        void picturesLink_Click(object sender, RoutedEventArgs e)
        {
            // The first click on the link only selects the option. A click while it is already
            // selected opens the folder in the shell, and failures show the inner exception's
            // message when there is one.
            if (PicturesRadio.IsChecked == true)
            {
                var nFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);

                try
                {
                    Process.Start(nFolder);
                }
                catch (Exception x)
                {
                    var innerMessage = (null == x.InnerException)?
                        x.Message:
                        x.InnerException.Message;
                    MsgBox.Show(innerMessage, System.Drawing.SystemIcons.Error);
                }
            }
            else
                PicturesRadio.IsChecked = true;
        }

        /// <summary>
        /// Option desktop folder
        /// Then open it in windows explorer
        /// </summary>
        /// 
        void desktopLink_Click(object sender, RoutedEventArgs e)
        {
            if (DesktopRadio.IsChecked == true)
            {
                var nFolder = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

                try
                {
                    Process.Start(nFolder);
                }
                catch (Exception x)
                {
                    var innerMessage = (null == x.InnerException) ?
                        x.Message :
                        x.InnerException.Message;
                    MsgBox.Show(innerMessage, System.Drawing.SystemIcons.Error);
                }
                
            }
            else
                DesktopRadio.IsChecked = true;
        }

        /// <summary>
        /// Option specified folder
        /// Then open it in windows explorer
        /// </summary>        
        void customFolderLink_Click(object sender, RoutedEventArgs e)
        {
            if (CustomFolderRadio.IsChecked == true)
            {
                var nFolder = ImagesFolderTextBox.Text;

                try
                {
                    // A folder that does not exist is ignored without any message.
                    if (Directory.Exists(nFolder))
                        Process.Start(nFolder);
                }
                catch (Exception x)
                {
                    var innerMessage = (null == x.InnerException) ?
                        x.Message :
                        x.InnerException.Message;
                    MsgBox.Show(innerMessage, System.Drawing.SystemIcons.Error);
                }

            }
            else
                CustomFolderRadio.IsChecked = true;

        }

        void backupFolderLink_Click(object sender, RoutedEventArgs e)
        {
            // Then open the corresponding folder in windows explorer
            var nFolder = BackupFolderTextBox.Text;

            try
            {
                if (Directory.Exists(nFolder))
                    Process.Start(nFolder);
            }
            catch (Exception x)
            {
                var innerMessage = (null == x.InnerException) ?
                    x.Message :
                    x.InnerException.Message;
                MsgBox.Show(innerMessage, System.Drawing.SystemIcons.Error);
            }
        }

        /// <summary>
        /// Display current option when one of the images folder options is checked
        /// </summary>
        /// 
        void testoption_Clicked(object sender, RoutedEventArgs e)
        {
            DisplayCurrentOption();
        }

        /// <summary>
        /// Back from the results to the options
        /// </summary>
        /// 
        void resultsLink_Click(object sender, RoutedEventArgs e)
        {
            // Returns from the results to the options view. This also hides the log box.
            DisplayCompletedControls();
        }

        /// <summary>
        /// Ctrl + double click : reset settings and exit
        /// </summary>
        /// 
        void logoImage_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Requires a left double click with Control as the only modifier, because the
            // modifiers are compared with equality. Close then runs OnClosing, which saves
            // settings before the app acts on ResetSettingsOnExit.
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2 && Keyboard.Modifiers == ModifierKeys.Control)
            {
                MessageBoxResult answer = MsgBox.Show("Reset all settings of " + Title + " and exit ?", System.Drawing.SystemIcons.Question);
                if (answer == MessageBoxResult.Yes)
                {
                    App.ResetSettingsOnExit = true;
                    Close();
                }
            }
        }

        void helpLink_Click(object sender, RoutedEventArgs e)
        {
            // Marking the routed event as handled stops it from bubbling further after the link is
            // opened.
            e.Handled = true;
            try
            {
                Process.Start("https://www.product-site.example/help");
            }
            catch (Exception x)
            {
                var innerMessage = (null == x.InnerException) ?
                    x.Message :
                    x.InnerException.Message;
                MsgBox.Show(innerMessage, System.Drawing.SystemIcons.Error);
            }
        }

        void supportLink_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            try
            {
                Process.Start("https://www.product-site.example/support");
            }
            catch (Exception x)
            {
                var innerMessage = (null == x.InnerException) ?
                    x.Message :
                    x.InnerException.Message;
                MsgBox.Show(innerMessage, System.Drawing.SystemIcons.Error);
            }
        }

        void websiteLink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start("https://www.product-site.example/");
            }
            catch (Exception x)
            {
                var innerMessage = (null == x.InnerException) ?
                    x.Message :
                    x.InnerException.Message;
                MsgBox.Show(innerMessage, System.Drawing.SystemIcons.Error);
            }
        }

        void contactLink_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            try
            {
                Process.Start("https://www.product-site.example/contact");
            }
            catch (Exception x)
            {
                var innerMessage = (null == x.InnerException) ?
                    x.Message :
                    x.InnerException.Message;
                MsgBox.Show(innerMessage, System.Drawing.SystemIcons.Error);
            }
        }

        /// <summary>
        /// Open the download page of the latest version
        /// </summary>
        /// 
        void updateLink_Click(object sender, RoutedEventArgs e)
        {
            // A wait cursor is shown during the product-info lookup and restored on both the
            // success and the error path.
            Cursor = Cursors.Wait;
            e.Handled = true;
            try
            {
                Hashtable productInfo = App.GetLatestProductInfo();
                // The URL is started only when the returned table is non-empty and holds a value
                // under the decoded key.
                if (productInfo.Count > 0 && productInfo[StringDecoder.Decode("EŃɐ")] != null)
                    Process.Start((string)productInfo[StringDecoder.Decode("EŃɐ")]);

                Cursor = Cursors.Arrow;
            }
            catch (Exception x)
            {
                Cursor = Cursors.Arrow;
                var innerMessage = (null == x.InnerException) ?
                    x.Message :
                    x.InnerException.Message;
                MsgBox.Show(innerMessage, System.Drawing.SystemIcons.Error);
            }
        }

        void hyperlink_MouseEnter(object sender, MouseEventArgs e)
        {
            // Only Hyperlink senders are underlined on hover. The underline is cleared again on
            // MouseLeave.
            var link = sender as Hyperlink;
            if (link != null)
                link.TextDecorations = TextDecorations.Underline;
        }

        void hyperlink_MouseLeave(object sender, MouseEventArgs e)
        {
            var link = sender as Hyperlink;
            if (link != null)
                link.TextDecorations = null;
        }
    }

    
}
