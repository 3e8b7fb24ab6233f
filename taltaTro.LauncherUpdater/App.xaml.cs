/*
 * Checks a web directory listing for ".update" archives that are newer than the stored update
 * level, downloads them, and extracts them into the working directory. It then starts
 * LauncherHost.exe and shuts this application down. The constructor queues one asynchronous
 * download for each newer archive and raises a pending counter for each one. Completion handlers
 * lower that counter on the splash screen's dispatcher. Only the completion that brings the
 * counter to zero extracts the archives in ascending level order, saves the highest level and
 * launches the host. When nothing is queued, the constructor launches the host directly.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Threading;
using ICSharpCode.SharpZipLib.Zip;
using taltaTro.Hurricane.Extensions;
using taltaTro.Hurricane.Net.Web;
using taltaTro.ultimate_launcher.Contracts;

namespace taltaTro.LauncherUpdater
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App
    {
        private readonly MainWindow _splashScreen;
        /// <summary>
        /// Pairs of update level and local archive path, filled only by successful downloads and
        /// sorted by level before extraction.
        /// </summary>
        private readonly List<KeyValuePair<int, string>> _downloadedUpdateFiles = new List<KeyValuePair<int, string>>();
        private readonly LauncherSettings _launcherSettings;
        /// <summary>
        /// Holds the level parsed from the most recently listed ".update" file. Update reads it
        /// synchronously, so each queued download captures the level of its own file.
        /// </summary>
        private readonly int _updateLevel;
        /// <summary>
        /// Count of started downloads that have not yet completed. StartLauncher does nothing while
        /// it is above zero.
        /// </summary>
        private int _pendingUpdates;
        /// <summary>
        /// Set when any download fails or cannot be started. Extraction and the level save are then
        /// skipped, but the launcher still starts.
        /// </summary>
        private bool _updateFailed;

        public App()
        {
            try
            {
                _splashScreen = new MainWindow();
                _launcherSettings = new LauncherSettings();
                var iisDirectory = new IIS6Directory(_launcherSettings.UpdatePage);
                foreach (var directoryItem in iisDirectory.DirectoryItems)
                {
                    if (Path.GetExtension(directoryItem.Filename).ToLower().Equals(".update"))
                    {
                        // The level is the text between "rev" and the next "."; for example, a
                        // file named "rev12.update" gives 12.
                        _updateLevel = directoryItem.Filename.Extract("rev", ".").ToInt();
                        if (_updateLevel > _launcherSettings.UpdateLevel)
                        {
                            Update(directoryItem);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Shutdown is only requested here, so construction carries on to StartLauncher
                // below.
                Current.Shutdown(1);
            }

            // Returns at once if downloads were queued; the last completion handler calls it again
            // later.
            StartLauncher();
        }

        private void StartLauncher()
        {
            try
            {
                if(_pendingUpdates > 0) return;

                //Start LauncherHost
                const string launcherHostFileName = "LauncherHost.exe";
                // A relative file name, so it resolves against the working directory, which is
                // also where the archives are extracted.
                var processStartInfo = new ProcessStartInfo(launcherHostFileName);
                Process.Start(processStartInfo);

                Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action
                    (
                    delegate
                    {
                        Current.Shutdown(0);
                    }));
            }
            catch (Exception)
            {
                Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action
                    (
                    delegate
                    {
                        Current.Shutdown(1);
                    }));
            }
        }

        private void Update(IISDirectoryItem directoryItem)
        {
            try
            {
                // Incremented first so the catch block below can undo it if setup fails.
                _pendingUpdates++;

                _splashScreen.Show();

                if (!Directory.Exists(_launcherSettings.UpdatePath))
                {
                    Directory.CreateDirectory(_launcherSettings.UpdatePath);
                }

                var wc = new WebClient();
                var remoteUpdateFile = new Uri(directoryItem.Url + "/" + directoryItem.Filename);
                // The pair is passed as the download's user state so the completion handler knows
                // which level and file it finished.
                var downloadedUpdateFile = new KeyValuePair<int, string>(_updateLevel, Path.Combine(_launcherSettings.UpdatePath, directoryItem.Filename));

                wc.DownloadProgressChanged += WebClientDownloadProgressChanged;
                wc.DownloadFileCompleted += WebClientDownloadFileCompleted;
                wc.DownloadFileAsync(remoteUpdateFile, downloadedUpdateFile.Value, downloadedUpdateFile);
            }
            catch (Exception)
            {
                _updateFailed = true;
                // Undoes the increment, so a download that never started does not hold back
                // StartLauncher.
                _pendingUpdates--;
            }
        }

        private void WebClientDownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            try
            {
                // Counted on the dispatcher, which runs only after the constructor has started every download
                var isLastDownload = false;
                _splashScreen.Dispatcher.Invoke(DispatcherPriority.Send, new Action(() =>
                    {
                        if (e.Error != null || e.Cancelled) _updateFailed = true;
                        else _downloadedUpdateFiles.Add((KeyValuePair<int, string>)e.UserState);
                        isLastDownload = --_pendingUpdates == 0;
                    }));
                // Earlier completions stop here; only the one that brings the counter to zero
                // continues.
                if (!isLastDownload) return;

                _splashScreen.Dispatcher.Invoke(DispatcherPriority.Send, new Action(() => _splashScreen.Hide()));

                if (!_updateFailed)
                {
                    // Ascending level order means later revisions overwrite files from earlier
                    // ones; for levels 11 and 12, level 11 is extracted first.
                    foreach (var downloadedUpdateFile in _downloadedUpdateFiles.OrderBy(update => update.Key))
                    {
                        UnZip(downloadedUpdateFile.Value, ".");

                        if (File.Exists(downloadedUpdateFile.Value))
                        {
                            File.Delete(downloadedUpdateFile.Value);
                        }
                    }

                    // Stores the highest applied level, e.g. 12, so those archives count as
                    // applied on the next run.
                    _launcherSettings.UpdateLevel = _downloadedUpdateFiles.Max(update => update.Key);
                    _launcherSettings.Save();
                }

                // The counter is now zero, so this starts the host; after a failed update the
                // existing files are launched unchanged.
                StartLauncher();

                Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action
                                                                         (
                                                                         delegate
                                                                             {
                                                                                 Current.Shutdown(0);
                                                                             }));
            }
            catch (Exception)
            {
                Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action
                                                                         (
                                                                         delegate
                                                                             {
                                                                                 Current.Shutdown(1);
                                                                             }));
            }
        }

        private void WebClientDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Every download reports to the same progress bar, so with several running the value
            // follows whichever one reported last.
            _splashScreen.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => _splashScreen.Progress.Value = e.ProgressPercentage));
        }

        private static void UnZip(string zipFile, string destinationFolder)
        {
            using (var fileStream = new FileStream(zipFile, FileMode.Open, FileAccess.Read))
            {
                using (var inStream = new ZipInputStream(fileStream))
                {
                    while (true)
                    {
                        // Entries are read in archive order; null marks the end of the archive.
                        var entry = inStream.GetNextEntry();
                        if (entry == null) break;

                        var entryPath = GetEntryPath(destinationFolder, entry.Name);
                        // For a directory entry such as "sub/", the resolved path ends in a
                        // separator, so this creates "sub" itself before the entry is skipped.
                        Directory.CreateDirectory(Path.GetDirectoryName(entryPath));
                        if (entry.IsDirectory) continue;

                        using (var fileOut = new FileStream(entryPath, FileMode.Create, FileAccess.Write))
                        {
                            int size;
                            var data = new byte[4096];
                            do
                            {
                                // Copies in 4096-byte chunks until Read returns 0; the final Write
                                // of zero bytes writes nothing.
                                size = inStream.Read(data, 0, data.Length);
                                fileOut.Write(data, 0, size);

                            } while (size > 0);
                        }
                    }
                }
            }
        }

        private static string GetEntryPath(string destinationFolder, string entryName)
        {
            var basePath = Path.GetFullPath(string.IsNullOrEmpty(destinationFolder) ? "." : destinationFolder);
            // The trailing separator keeps the prefix check from accepting a sibling such as
            // "C:\app2" when the base is "C:\app".
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }

            var fullPath = Path.GetFullPath(Path.Combine(basePath, entryName));
            // An entry such as "..\x.dll" under base "C:\app\" resolves to "C:\x.dll" and fails
            // this check. The throw ends the completion handler with exit code 1 and no level
            // saved.
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidDataException("Zip entry lies outside the destination folder: " + entryName);
            }

            return fullPath;
        }
    }
}
