/*
 * Keeps the program-wide state in one static class: data folders under the local application data
 * folder, a journal log, a settings file, the backed-up locations with their snapshot groups,
 * network shortcuts, search histories and schedule timing. Initialize must run first; it creates
 * the folders, opens the journal, loads the settings file into Settings, Sources, Shortcuts and
 * SearchHistories, then removes snapshot records and files that do not match each other.
 * Scheduling methods walk Sources to find the next enabled rule, queue due groups and set the wake
 * timer, and TrimMemoryCache unloads trees over the memory limit. Shutdown saves the same
 * collections and closes the journal.
 */
namespace App.Archiving {
    using a;
    using App.Filtering;
    using DriveSnap;
    using DriveSnap.Providers;
    using Licensing;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;

    /// <summary>
    /// Methods that nest locks on the shared lists take them in one order: Sources, then a
    /// location's SnapGroups, then a group's Snapshots.
    /// </summary>
    internal static class CacheManager {
        /// <summary>
        /// Root of all program data; Initialize sets it, makes it the process's current directory,
        /// and builds every subfolder field from it through CreateSubfolder.
        /// </summary>
        internal static string DataFolder;
        private static string userFolder;
        private static string stateFolder;
        private static string filesFolder;
        private static string journalFolder;
        private static string tempFolder;
        internal const string QueryExtension = ".qry";
        private static string snapshotFolder;
        internal static string JournalPath;
        /// <summary>
        /// Initialize opens the writer in append mode and Shutdown closes it and sets it to null;
        /// LogMessage uses the writer object itself as the lock for each write.
        /// </summary>
        internal static StreamWriter JournalWriter;
        private static event EventHandler<LogEventArgs> messagePublished;
        private static event EventHandler<LogEventArgs> lineLogged;
        /// <summary>
        /// Each settings-file line starts with one of these keys; BuildSettingsText writes them and
        /// LoadSettingsFile dispatches on them with StartsWith, so a line whose start matches no
        /// key is ignored on load.
        /// </summary>
        private const string FileVersionKey = "FileVersion:";
        private const string SplashScreenKey = "SplashScreen:";
        private const string ProgramSettingsKey = "ProgramSettings:";
        private const string ViewManagerKey = "ViewManager:";
        /// <summary>
        /// The three location labels pair with types: DriveLabel with RemovableVolume,
        /// NetworkShareLabel with FolderLocation and OpticalDiskLabel with FixedVolume, in both
        /// saving and loading.
        /// </summary>
        internal const string DriveLabel = "Drive:";
        internal const string NetworkShareLabel = "NetworkShare:";
        internal const string OpticalDiskLabel = "OpticalDisk:";
        private const string ResourceCredentialKey = "ResourceCredential:";
        private const string ExplorerSearchKey = "ExplorerSearch:";
        /// <summary>
        /// Joins the type index and the entries of one search history on a single settings line,
        /// which is why entries that contain it are not saved.
        /// </summary>
        private const char HistorySeparator = '§';
        /// <summary>
        /// Serves both as the size cap in AddSearchHistory and as the exclusive upper bound for the
        /// stored type index in LoadSettingsFile.
        /// </summary>
        private const int MaxHistoryItems = 16;
        /// <summary>
        /// Raised by RaiseChanged when NextDueTime changes and when CollectDueItems marks a group
        /// for a run.
        /// </summary>
        private static event EventHandler<EventArgs> changed;

        /// <summary>
        /// ReconnectVolumes and ConnectNetworkShareSources iterate this result instead of Sources
        /// itself while they call into each location.
        /// </summary>
        internal static List<LocationBase> GetSources() { return global::Core.CollectionHelper<LocationBase>.Snapshot(Sources); }

        /// <summary>
        /// Because of the Conditional attribute, calls to this method are compiled away when DEBUG
        /// is not defined, so such calls leave debugMode at its initial false.
        /// </summary>
        [Conditional("DEBUG")]
        internal static void EnableDebugMode() {
            SetDebugMode(true);
        }

        internal static bool IsDebugMode() {
            return debugMode;
        }

        private static void SetDebugMode(bool enabled) {
            debugMode = enabled;
        }

        internal static string GetUserFolder() {
            return userFolder;
        }

        private static void SetUserFolder(string folder) {
            userFolder = folder;
        }

        /// <summary>
        /// Joins the user folder and the settings file name by plain concatenation with
        /// UiText.fal() between them, so it gives a usable path only after Initialize has set
        /// userFolder.
        /// </summary>
        private static string GetSettingsPath() {
            return GetUserFolder() + UiText.fal() + settingsFileName;
        }

        /// <summary>
        /// Initialize creates this path as a directory and passes it to SettingsFile; it depends on
        /// stateFolder having been set first.
        /// </summary>
        internal static string GetLogPath() {
            return Path.Combine(stateFolder, UiText.ftk());
        }

        /// <summary>
        /// Counts snapshot groups whose IsRunning is set, across every location and without taking
        /// any lock.
        /// </summary>
        internal static int CountActiveItems() {
            int result = 0;

            foreach(LocationBase location in Sources) {
                foreach(SnapGroup group in location.SnapGroups) {
                    if(group.IsRunning) {
                        result++;
                    }
                }
            }

            return result;
        }

        internal static string GetFilesFolder() {
            return filesFolder;
        }

        internal static string GetJournalFolder() {
            return journalFolder;
        }

        internal static string GetTempFolder() {
            return tempFolder;
        }

        internal static string GetSnapshotFolder() {
            return snapshotFolder;
        }

        /// <summary>
        /// Formats with string.Format, so a literal brace in format must be doubled; the result
        /// goes to the journal without raising the message event.
        /// </summary>
        internal static void LogFormatted(string format, params object[] args) {
            LogMessage(string.Format(format, args), false);
        }

        /// <summary>
        /// Writes one line to the journal and, when publish is true, also raises the message event for
        /// the UI. The event gets the cleaned text without the timestamp.
        /// </summary>
        internal static void LogMessage(string text, bool publish = false) {
            // The three replacements run in sequence, each on the output of the one before, and
            // the regular expression then runs on that result.
            text = text.Replace(UiText.ftl(), UiText.epi()).Replace(UiText.ept(), UiText.epi()).Replace(UiText.ftm(), UiText.epi());
            text = Regex.Replace(text, UiText.ftn(), UiText.fto());
            // The message event is raised before the duplicate check below, so a repeated message
            // is still published even when its journal line is skipped.
            if(publish) {
                OnMessagePublished(new LogEventArgs(text));
            }

            var line = global::Core.DateTimeFormatter.FormatDate(DateTime.Now) + UiText.ftp() + text;

            // The timestamp is part of the compared line, so only identical text logged within the
            // same formatted timestamp is dropped; lastLogLine is updated even while the journal
            // is disabled.
            if(line == lastLogLine) {
                return;
            }

            lastLogLine = line;

            // A line is written only between Initialize opening the journal and Shutdown disabling
            // it; an exception from the writer or from a line listener is swallowed, so a failed
            // write does not reach the caller.
            try {
                if(JournalEnabled && JournalWriter != null) {
                    // Holding the lock keeps JournalLines and the file in the same order when
                    // several threads log, and Flush pushes each line out at once instead of
                    // leaving it buffered.
                    lock(JournalWriter) {
                        JournalLines.Add(line);
                        JournalWriter.WriteLine(line);
                        JournalWriter.Flush();
                    }

                    // Raised outside the lock and only for lines that were actually written.
                    OnLineLogged(new LogEventArgs(line));
                }
            }
            catch(Exception) {
            }
        }

        /// <summary>
        /// Raises the message event with the text exactly as given: no cleaning, no timestamp and
        /// no journal line.
        /// </summary>
        internal static void PublishMessage(string text) {
            OnMessagePublished(new LogEventArgs(text));
        }

        /// <summary>
        /// Subscribes to the message event, which is raised by PublishMessage
        /// and by LogMessage with publish set to true.
        /// </summary>
        internal static void AddMessageListener(EventHandler<LogEventArgs> handler) {
            messagePublished += handler;
        }

        internal static void RemoveMessageListener(EventHandler<LogEventArgs> handler) {
            messagePublished -= handler;
        }

        private static void OnMessagePublished(LogEventArgs e) {
            messagePublished?.Invoke(null, e);
        }

        /// <summary>
        /// Subscribes to the event that is raised for every line actually
        /// written to the journal.
        /// </summary>
        internal static void AddLineLoggedListener(EventHandler<LogEventArgs> handler) {
            lineLogged += handler;
        }

        internal static void RemoveLineLoggedListener(EventHandler<LogEventArgs> handler) {
            lineLogged -= handler;
        }

        private static void OnLineLogged(LogEventArgs e) {
            lineLogged?.Invoke(null, e);
        }

        /// <summary>
        /// Runs four checks in order; LogAndThrow always throws, so each check is reached only when
        /// the earlier ones passed, and the first failure is journaled and surfaces as an
        /// ApplicationException with the same text.
        /// </summary>
        internal static License LoadLicense() {
            if(!LicenseValidator.pr()) {
                LogAndThrow(UiText.ftq());
            }

            string licenseText = LicenseValidator.pp();

            if(!LicenseValidator.pm(licenseText)) {
                LogAndThrow(UiText.ftr());
            }

            License license = new License(licenseText);

            // Fails when the date returned by nh() is earlier than the current local time; the
            // message includes that date in short date format.
            if(license.nh() < DateTime.Now) {
                LogAndThrow(UiText.fts() + license.nh().ToShortDateString() + UiText.ezp());
            }

            if(license.nd == License.Validation.Revoked) {
                LogAndThrow(UiText.ftt());
            }

            return license;
        }

        /// <summary>
        /// Journals the message without publishing it, then throws, so callers can rely on it never
        /// returning.
        /// </summary>
        private static void LogAndThrow(string e) {
            LogMessage(e, false);
            throw new ApplicationException(e);
        }

        /// <summary>
        /// Repeats the checks of LoadLicense, but each failure kills the current process instead of
        /// throwing and logs nothing; code after a failed check, Shutdown and the settings save do
        /// not run.
        /// </summary>
        internal static void EnforceLicense() {
            if(!LicenseValidator.pr()) {
                Process.GetCurrentProcess().Kill();
            }

            string licenseText = LicenseValidator.pp();

            if(!LicenseValidator.pm(licenseText)) {
                Process.GetCurrentProcess().Kill();
            }

            License license = new License(licenseText);

            if(license.nh() < DateTime.Now) {
                Process.GetCurrentProcess().Kill();
            }

            if(license.nd == License.Validation.Revoked) {
                Process.GetCurrentProcess().Kill();
            }
        }

        /// <summary>
        /// Writes one journal line; empty values are replaced by fallback texts, and the last part
        /// stays empty when na is empty.
        /// </summary>
        internal static void LogLicenseInfo(License license) {
            LogMessage(UiText.ftu() + license.mv + UiText.ftv() + (!string.IsNullOrEmpty(license.mz) ? license.mz : UiText.ftw()) + UiText.ftx() + license.ni().ToString() + UiText.fty() + (license.nf() ? UiText.ftz() : license.nh().ToShortDateString()) + UiText.eqf() + (!string.IsNullOrEmpty(license.na) ? UiText.fua() + license.na : UiText.epi()), false);
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, force plays the sound whatever the settings
        /// and suppression say; without force it reads Settings, which needs Initialize to have
        /// run. Console.Beep blocks, so the pair takes about 400 ms.
        /// </summary>
        internal static void PlaySuccessBeep(bool force = false) {
            if(force || Settings.PlaySounds && !Messages.IsBeepSuppressed()) {
                Console.Beep(800, 200);
                Console.Beep(1000, 200);
            }
        }

        /// <summary>
        /// Follows the same rule as PlaySuccessBeep, with one 700 Hz tone of 200 ms.
        /// </summary>
        internal static void PlayWarningBeep(bool force = false) {
            if(force || Settings.PlaySounds && !Messages.IsBeepSuppressed()) {
                Console.Beep(700, 200);
            }
        }

        /// <summary>
        /// success selects the success tone pair or the single warning tone. force forces the sound past the
        /// settings check.
        /// </summary>
        internal static void PlayBeep(bool success, bool force = false) {
            if(success) {
                PlaySuccessBeep(force);

                return;
            }

            PlayWarningBeep(force);
        }

        /// <summary>
        /// Takes the field by ref so one call both sets the static path field and creates the
        /// directory; CreateDirectory does nothing when the directory already exists.
        /// </summary>
        private static void CreateSubfolder(ref string folder, string name) {
            folder = Path.Combine(DataFolder, name);
            Directory.CreateDirectory(folder);
        }

        /// <summary>
        /// The steps depend on order: folders must exist before the journal and settings file open,
        /// the journal must be open before the first LogMessage or that line is not written, and
        /// Sources must be loaded from settings before RemoveMissingSnapshots compares it with the
        /// files folder.
        /// </summary>
        internal static void Initialize() {
            Bootstrapper.Initialize();
            VolumeLookup.Initialize();
            DataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), UiText.eul());
            Directory.CreateDirectory(DataFolder);
            // From here on, relative paths used anywhere in the process resolve against the data
            // folder.
            Directory.SetCurrentDirectory(DataFolder);
            CreateSubfolder(ref journalFolder, UiText.fub());
            CreateSubfolder(ref userFolder, UiText.fuc());
            CreateSubfolder(ref stateFolder, UiText.fud());
            // The log path is created as a directory, not a file, and needs stateFolder, which the
            // previous call has just set.
            Directory.CreateDirectory(GetLogPath());
            CreateSubfolder(ref filesFolder, UiText.fue());
            CreateSubfolder(ref tempFolder, UiText.fuf());
            CreateSubfolder(ref snapshotFolder, UiText.fug());
            // Runs before anything else in the session touches the snapshot folder, so matching
            // files found there are cleared first.
            DeleteTemporaryFiles();
            // The file name embeds a date stamp and the writer appends, so starts that share a
            // stamp add to the same file instead of overwriting it.
            JournalPath = Path.Combine(GetJournalFolder(), UiText.fuh() + global::Core.FileUtil.JournalDateStamp() + UiText.fui());
            JournalWriter = new StreamWriter(JournalPath, true);
            JournalEnabled = true;
            settingsFile = new SettingsFile(GetSettingsPath(), 10, GetLogPath());
            LoadSettingsFile();

            // An empty settings file, a missing ProgramSettings line or one that failed to parse
            // leaves Settings null, so a default AppEvents is created for later code to read.
            if(Settings == null) {
                Settings = new AppEvents();
            }

            SessionStart = DateTime.Now;
            LogMessage(UiText.fuj() + string.Format(UiText.fuk(), global::Core.FileUtil.ProgramVersion(), IsDebugMode() ? UiText.ful() : string.Empty) + UiText.fum() + global::Core.DateTimeFormatter.FormatDateOrEmpty(Timestamp.BuildAt) + UiText.fun(), false);
            LogMessage(UiText.fuo() + SystemInfo.GetOSVersion(), false);
            // Shutdown removes this handler with a new delegate; delegate equality compares target
            // and method, so that instance matches this one.
            VolumeLookup.AddVolumesChangedHandler(new EventHandler<EventArgs>(OnVolumesChanged));

            if(Settings.ShowSplash) {
                SplashScreen.ShowSplash(Settings.Splash.ScreenPoint);
            }

            SplashScreen.SetStatus(UiText.fup());
            global::Core.ScheduleService.Start();
            RemoveMissingSnapshots();
            // Passing true shows a status line on the splash screen for each shortcut as it
            // connects.
            RefreshShortcuts(true);
        }

        private static void DeleteTemporaryFiles() {
            if(DataFolder == string.Empty) {
                return;
            }

            var files = Directory.EnumerateFiles(snapshotFolder, UiText.fuq(), SearchOption.TopDirectoryOnly);

            foreach(var file in files) {
                Guid guid;

                // Only files whose name without extension parses as a GUID in the given format are
                // deleted; other files matching the pattern are kept.
                if(!Guid.TryParseExact(Path.GetFileNameWithoutExtension(file), UiText.eqv(), out guid)) {
                    continue;
                }

                global::Core.FileUtil.DeleteFile(file, true);
            }
        }

        /// <summary>
        /// Reconciles records and files in two passes: first it drops snapshot records whose file
        /// is missing from the files folder, then it deletes each file there that no record names,
        /// logging each deletion. Names are compared exactly, so a difference in case counts as a
        /// mismatch.
        /// </summary>
        private static void RemoveMissingSnapshots() {
            foreach(LocationBase location in Sources) {
                foreach(SnapGroup group in location.SnapGroups) {
                    lock(group.Snapshots) {
                        // Iterates a copy, because removing items from the list being enumerated
                        // would make foreach throw.
                        foreach(Snapshot snapshot in new List<Snapshot>(group.Snapshots)) {
                            if(!File.Exists(Path.Combine(GetFilesFolder(), snapshot.FileName()))) {
                                group.Snapshots.Remove(snapshot);
                            }
                        }
                    }
                }
            }

            // Each file is checked against every group; the break leaves only the innermost loop,
            // but found stays true, so the file is kept.
            foreach(var file in Directory.GetFiles(GetFilesFolder())) {
                bool found = false;

                foreach(LocationBase location in Sources) {
                    foreach(SnapGroup group in location.SnapGroups) {
                        lock(group.Snapshots) {
                            foreach(Snapshot snapshot in group.Snapshots) {
                                if(snapshot.FileName() == Path.GetFileName(file)) {
                                    found = true;

                                    break;
                                }
                            }
                        }
                    }
                }

                if(!found) {
                    LogMessage(UiText.fur() + file + UiText.ezp(), false);
                    global::Core.FileUtil.DeleteFile(file, true);
                }
            }
        }

        /// <summary>
        /// Invoked through VolumeLookup when volumes change; each volume location gets
        /// TryConnect(false).
        /// </summary>
        private static void OnVolumesChanged(object sender, EventArgs e) {
            ReconnectVolumes();
        }

        private static void ReconnectVolumes() {
            foreach(LocationBase location in GetSources()) {
                if(location is VolumeLocation volume) {
                    volume.TryConnect(false);
                }
            }
        }

        /// <summary>
        /// Counts locations, groups and snapshots without locks and journals the three counts in
        /// one line through TextFormatter.FormatCount.
        /// </summary>
        internal static void LogStatistics() {
            int locationCount = 0;
            int groupCount = 0;
            int snapshotCount = 0;

            foreach(LocationBase location in Sources) {
                locationCount++;

                foreach(SnapGroup group in location.SnapGroups) {
                    groupCount++;

                    foreach(Snapshot snapshot in group.Snapshots) {
                        snapshotCount++;
                    }
                }
            }

            LogMessage(UiText.fus() + global::Core.TextFormatter.FormatCount(UiText.fut(), locationCount) + UiText.eqf() + global::Core.TextFormatter.FormatCount(UiText.fuu(), groupCount) + UiText.eqf() + global::Core.TextFormatter.FormatCount(UiText.flb(), snapshotCount) + UiText.ezp(), false);
        }

        /// <summary>
        /// Each line is handled on its own: a line that throws is logged with its text and the
        /// exception message and then skipped, so one bad entry does not stop the rest. Location
        /// and shortcut lines append to their lists; Initialize is the only caller.
        /// </summary>
        private static void LoadSettingsFile() {
            String[] lines = settingsFile.ReadLines();

            // An empty file returns early and leaves Settings, Sources, Shortcuts and the
            // histories as they were.
            if(lines.Length == 0) {
                return;
            }

            foreach(var line in lines) {
                try {
                    // versionChanged starts true and is cleared only when the stored version
                    // equals the running program version.
                    if(line.StartsWith(FileVersionKey)) {
                        string storedVersion = global::Core.PairParser.RemovePrefix(line, FileVersionKey);

                        if(storedVersion == global::Core.FileUtil.ProgramVersion().ToString()) {
                            versionChanged = false;
                        }

                        continue;
                    }
                    else if(line.StartsWith(SplashScreenKey)) {
                        SplashScreen.LoadSettings(global::Core.PairParser.RemovePrefix(line, SplashScreenKey));

                        continue;
                    }
                    else if(line.StartsWith(ProgramSettingsKey)) {
                        // A later ProgramSettings line replaces the Settings built from an earlier
                        // one.
                        Settings = new AppEvents(global::Core.PairParser.RemovePrefix(line, ProgramSettingsKey));

                        continue;
                    }
                    else if(line.StartsWith(ViewManagerKey)) {
                        global::Core.PreferenceStore.Deserialize(global::Core.PairParser.RemovePrefix(line, ViewManagerKey));

                        continue;
                    }
                    else if(line.StartsWith(DriveLabel)) {
                        RemovableVolume location = new RemovableVolume(global::Core.PairParser.RemovePrefix(line, DriveLabel));
                        Sources.Add(location);

                        continue;
                    }
                    else if(line.StartsWith(NetworkShareLabel)) {
                        FolderLocation location = new FolderLocation(global::Core.PairParser.RemovePrefix(line, NetworkShareLabel));
                        Sources.Add(location);

                        continue;
                    }
                    else if(line.StartsWith(OpticalDiskLabel)) {
                        FixedVolume location = new FixedVolume(global::Core.PairParser.RemovePrefix(line, OpticalDiskLabel));
                        Sources.Add(location);

                        continue;
                    }
                    else if(line.StartsWith(ResourceCredentialKey)) {
                        NetworkConnection item = new NetworkConnection(global::Core.PairParser.RemovePrefix(line, ResourceCredentialKey));
                        Shortcuts.Add(item);

                        continue;
                    }
                    else if(line.StartsWith(ExplorerSearchKey)) {
                        string value = global::Core.PairParser.RemovePrefix(line, ExplorerSearchKey);
                        // When the text after the key splits into "1", "abc" and "def", abc and
                        // def go into SearchHistories[1]; a first part that is not an integer, or
                        // lies outside 0 to MaxHistoryItems - 1, skips the line.
                        string[] items = value.Split(HistorySeparator);

                        if(items.Length == 0) {
                            continue;
                        }

                        int typeIndex = -1;

                        if(!int.TryParse(items[0], out typeIndex) || typeIndex < 0 || typeIndex >= MaxHistoryItems) {
                            continue;
                        }

                        AutoCompleteStringCollection history = SearchHistories[typeIndex];

                        // Entries are added directly, so the prefix pruning and size cap of
                        // AddSearchHistory do not apply on load; blank entries are dropped.
                        for(int i = 1; i < items.Length; i++) {
                            string item = items[i];

                            if(string.IsNullOrWhiteSpace(item)) {
                                continue;
                            }

                            history.Add(item);
                        }
                    }
                }
                catch(Exception ex) {
                    LogMessage(UiText.fvb() + line + UiText.fvc() + ex.Message + UiText.fqt(), false);
                }
            }
        }

        /// <summary>
        /// Produces the text LoadSettingsFile reads: one entry per line as key, keyValueBridge and
        /// value, with version, program, splash and view settings first, then one line per
        /// location, shortcut and history type. A location of none of the three known types gets no
        /// key, so its line has no key for the loader to match.
        /// </summary>
        private static string BuildSettingsText() {
            StringBuilder builder = new StringBuilder();

            builder.Append(FileVersionKey + KeyValueIO.keyValueBridge + global::Core.FileUtil.ProgramVersion().ToString());
            builder.Append(Environment.NewLine + ProgramSettingsKey + KeyValueIO.keyValueBridge + Settings.Serialize());
            builder.Append(Environment.NewLine + SplashScreenKey + KeyValueIO.keyValueBridge + SplashScreen.SerializeSettings());
            builder.Append(Environment.NewLine + ViewManagerKey + KeyValueIO.keyValueBridge + global::Core.PreferenceStore.Serialize());

            foreach (LocationBase location in Sources) {
                builder.Append(Environment.NewLine);

                if(location is RemovableVolume) {
                    builder.Append(DriveLabel + KeyValueIO.keyValueBridge);
                }
                else if(location is FolderLocation) {
                    builder.Append(NetworkShareLabel + KeyValueIO.keyValueBridge);
                }
                else if(location is FixedVolume) {
                    builder.Append(OpticalDiskLabel + KeyValueIO.keyValueBridge);
                }

                builder.Append(location.Serialize(true));
            }

            foreach (NetworkConnection connection in Shortcuts) {
                builder.Append(Environment.NewLine + ResourceCredentialKey + KeyValueIO.keyValueBridge + connection.Serialize());
            }

            // Writes a line for every history type, even an empty one, which loads back as that
            // index with no entries.
            for (int type = 0; type < SearchHistories.Length; type++) {
                builder.Append(Environment.NewLine + ExplorerSearchKey + KeyValueIO.keyValueBridge + type.ToString());

                foreach (string entry in SearchHistories[type]) {
                    // Entries containing the separator are left out, because the split on load
                    // would break them into several entries.
                    if(!entry.Contains(HistorySeparator)) {
                        builder.Append(HistorySeparator + entry);
                    }
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Needs Initialize to have created settingsFile; Shutdown calls it unless skipSave is set.
        /// </summary>
        internal static void SaveSettings() {
            settingsFile.Save(BuildSettingsText());
        }

        /// <summary>
        /// Matches on exact Timestamp equality, reading each group through GetSnapshots, and
        /// returns null when no snapshot has that time.
        /// </summary>
        internal static Snapshot FindSnapshotByTime(DateTime time) {
            Snapshot found = null;

            foreach(LocationBase location in Sources) {
                foreach(SnapGroup group in location.SnapGroups) {
                    foreach(Snapshot snapshot in group.GetSnapshots()) {
                        if(snapshot.Timestamp == time) {
                            found = snapshot;

                            break;
                        }
                    }
                }
            }

            return found;
        }

        /// <summary>
        /// Tests locations in list order and returns the first hit: a FixedVolume matches on label
        /// and volume serial, a RemovableVolume must also match SerialNumber. Folder locations are
        /// never returned.
        /// </summary>
        internal static LocationBase FindSource(VolumeIdentity volume) {
            if(volume == null) {
                return null;
            }

            lock(Sources) {
                foreach(var location in Sources) {
                    var fixedVolume = location as FixedVolume;

                    if(fixedVolume != null && fixedVolume.VolumeLabel == volume.VolumeLabel && fixedVolume.VolumeSerial == volume.VolumeSerial) {
                        return location;
                    }

                    var removableVolume = location as RemovableVolume;

                    if(removableVolume != null && removableVolume.SerialNumber == volume.SerialNumber && removableVolume.VolumeLabel == volume.VolumeLabel && removableVolume.VolumeSerial == volume.VolumeSerial) {
                        return location;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Uses the same fixed-volume test as FindSource, limited to FixedVolume entries.
        /// </summary>
        internal static FixedVolume FindOpticalDiskSource(VolumeIdentity volume) {
            if(volume == null) {
                return null;
            }

            lock(Sources) {
                foreach(var location in Sources) {
                    var fixedVolume = location as FixedVolume;

                    if(fixedVolume != null && fixedVolume.VolumeLabel == volume.VolumeLabel && fixedVolume.VolumeSerial == volume.VolumeSerial) {
                        return fixedVolume;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Uses the same removable-volume test as FindSource, limited to RemovableVolume entries.
        /// </summary>
        internal static RemovableVolume FindDriveSource(VolumeIdentity volume) {
            if(volume == null) {
                return null;
            }

            lock(Sources) {
                foreach(var location in Sources) {
                    var removableVolume = location as RemovableVolume;

                    if(removableVolume != null && removableVolume.SerialNumber == volume.SerialNumber && removableVolume.VolumeLabel == volume.VolumeLabel && removableVolume.VolumeSerial == volume.VolumeSerial) {
                        return removableVolume;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Matching ignores a trailing backslash on the input and on the stored path, and is
        /// case-insensitive.
        /// </summary>
        internal static FolderLocation FindFolderByPath(string path) {
            if(string.IsNullOrWhiteSpace(path)) {
                return null;
            }

            // For example "D:\Data\" and "d:\data" both become "d:\data" and therefore match.
            string normalizedPath = path.TrimEnd('\\').ToLower();

            lock(Sources) {
                foreach(LocationBase location in Sources) {
                    FolderLocation folder = location as FolderLocation;

                    if(folder == null || folder.FolderPath.TrimEnd('\\').ToLower() != normalizedPath) {
                        continue;
                    }

                    return folder;
                }
            }

            return null;
        }

        /// <summary>
        /// skipSave is passed to the schedule service, and when it is set the settings are not saved. The
        /// shutdown line is logged before JournalEnabled is cleared, so it is the last line in the
        /// journal.
        /// </summary>
        internal static void Shutdown(bool skipSave) {
            // The volume handler is removed and ShuttingDown set before the schedule service is
            // stopped, so volume changes during shutdown start no reconnects.
            VolumeLookup.RemoveVolumesChangedHandler(new EventHandler<EventArgs>(OnVolumesChanged));
            ShuttingDown = true;
            global::Core.TimerService.CancelWakeTimer();
            global::Core.ScheduleService.Shutdown(skipSave);

            if(!skipSave) {
                SaveSettings();
            }

            // A second Shutdown call skips this block, because the first one clears JournalEnabled
            // and sets the writer to null.
            if(JournalWriter != null && JournalEnabled) {
                LogMessage(UiText.fvn(), false);
                JournalEnabled = false;
                JournalWriter.Close();
                JournalWriter = null;
            }
        }

        /// <summary>
        /// Calls TryConnect(true) on every folder location; volume locations are handled by
        /// ReconnectVolumes instead.
        /// </summary>
        internal static void ConnectNetworkShareSources() {
            foreach(var location in GetSources()) {
                if(location is FolderLocation folder) {
                    folder.TryConnect(true);
                }
            }
        }

        /// <summary>
        /// Returns the shortcut whose SharePath is the longest case-insensitive prefix of text, or
        /// null when none is. With share paths "A" and "A\B" and text "A\B\C", both match and "A\B"
        /// wins as the longer; on equal length the first in the list is kept.
        /// </summary>
        internal static NetworkConnection FindShortcutForText(string text) {
            NetworkConnection best = null;
            int bestLength = 0;

            foreach(NetworkConnection item in Shortcuts) {
                string value = item.SharePath;

                if(text.StartsWith(value, true, CultureInfo.CurrentCulture) && bestLength < value.Length) {
                    bestLength = value.Length;
                    best = item;
                }
            }

            return best;
        }

        /// <summary>
        /// Compares the whole SharePath with name ignoring case and returns the first match.
        /// </summary>
        internal static NetworkConnection FindShortcutByName(string name) {
            foreach(NetworkConnection item in Shortcuts) {
                if(string.Compare(item.SharePath, name, true) == 0) {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Refuses a connection whose SharePath already exists ignoring case, and reports whether
        /// it was added.
        /// </summary>
        internal static bool AddShortcut(NetworkConnection connection) {
            bool added = false;

            if(FindShortcutByName(connection.SharePath) == null) {
                Shortcuts.Add(connection);
                added = true;
            }

            return added;
        }

        /// <summary>
        /// Removes only the first shortcut whose SharePath matches name ignoring case.
        /// </summary>
        internal static bool RemoveShortcut(string name) {
            bool removed = false;
            NetworkConnection item = FindShortcutByName(name);

            if(item != null) {
                Shortcuts.Remove(item);
                removed = true;
            }

            return removed;
        }

        internal static void RefreshShortcuts(bool showStatus = false) {
            foreach(NetworkConnection item in Shortcuts) {
                item.Connect(false);

                if(showStatus) {
                    SplashScreen.SetStatus(UiText.fvo() + item.SharePath + UiText.fvp());
                }
            }
        }

        /// <summary>
        /// Keeps the longest form of a search, comparing with case. With history ["foo"], adding
        /// "foobar" removes "foo" as a prefix and adds "foobar"; adding "foo" afterwards finds
        /// "foobar" starting with it and adds nothing. When the list already holds more than
        /// MaxHistoryItems entries, index 0 is dropped first.
        /// </summary>
        internal static void AddSearchHistory(string text, SnapSearchType type) {
            AutoCompleteStringCollection history = SearchHistories[(int)type];

            if(!string.IsNullOrWhiteSpace(text) && !ContainsSearchHistory(text, type, false)) {
                List<string> prefixes = new List<string>();

                bool exists = false;

                // Prefix entries are collected and removed after the loop, since removing inside
                // the foreach would break the enumeration.
                foreach(string item in history) {
                    if(text != item && text.StartsWith(item, false, CultureInfo.CurrentCulture)) {
                        prefixes.Add(item);
                    }

                    if(item.StartsWith(text, false, CultureInfo.CurrentCulture)) {
                        exists = true;
                    }
                }

                foreach(string item in prefixes) {
                    history.Remove(item);
                }

                if(!exists) {
                    if(history.Count > MaxHistoryItems) {
                        history.RemoveAt(0);
                    }

                    history.Add(text);
                }
            }
        }

        /// <summary>
        /// Trims text before comparing and returns false for null or whitespace text;
        /// AddSearchHistory is its only caller and passes ignoreCase as false.
        /// </summary>
        private static bool ContainsSearchHistory(string text, SnapSearchType type, bool ignoreCase) {
            bool exact = false;

            if(!string.IsNullOrWhiteSpace(text)) {
                text = text.Trim();

                foreach(var value in SearchHistories[(int)type]) {
                    if(string.Compare((string)value, text, ignoreCase) == 0) {
                        exact = true;

                        break;
                    }
                }
            }

            return exact;
        }

        /// <summary>
        /// Sums the estimated size of loaded trees under the nested locks, then compares it with
        /// Settings.MemoryLimit taken in units of 1024 × 1024 bytes: a limit of 512 gives
        /// 536,870,912 bytes. Above the limit it unloads trees in order of oldest LastAccess,
        /// skipping referenced snapshots, until the total is at or below the limit.
        /// </summary>
        internal static void TrimMemoryCache() {
            var unloaded = false;
            var totalSize = 0L;
            List<Snapshot> snapshots = new List<Snapshot>();

            lock(Sources) {
                foreach(var location in Sources) {
                    lock(location.SnapGroups) {
                        foreach(var group in location.SnapGroups) {
                            lock(group.Snapshots) {
                                foreach(Snapshot snapshot in group.Snapshots) {
                                    if(snapshot.IsTreeLoaded()) {
                                        totalSize += snapshot.EstimatedMemorySize();
                                    }

                                    // Every snapshot is collected, loaded or not, so the sort
                                    // below runs on a local list after the locks are released.
                                    snapshots.Add(snapshot);
                                }
                            }
                        }
                    }
                }
            }

            var limitBytes = Settings.MemoryLimit * 1024L * 1024L;

            if(totalSize > limitBytes) {
                foreach (Snapshot snapshot in snapshots.OrderBy(s => s.LastAccess())) {
                    if(snapshot.IsTreeLoaded() && !snapshot.IsReferenced()) {
                        snapshot.UnloadTree(false);
                        unloaded = true;
                        totalSize -= snapshot.EstimatedMemorySize();

                        if(totalSize <= limitBytes) {
                            break;
                        }
                    }
                }
            }

            // A full collection is forced only when at least one tree was unloaded, to reclaim the
            // memory those trees held.
            if(unloaded) {
                GC.Collect();
            }
        }

        /// <summary>
        /// Picks the enabled rule with the earliest next run after time, together with its group. Ties
        /// keep the first found. It returns false when no rule is enabled.
        /// </summary>
        internal static bool TryGetNextDueItem(DateTime time, out ScheduleRule nextRule, out SnapGroup nextGroup) {
            nextRule = null;
            nextGroup = null;

            foreach(LocationBase location in Sources) {
                foreach(SnapGroup group in location.SnapGroups) {
                    foreach(ScheduleRule schedule in group.Schedules) {
                        if(!schedule.enabled) { continue; }

                        DateTime nextRun = schedule.NextRunAfter(time);

                        if(nextRule == null || nextRun < nextRule.NextRunAfter(time)) {
                            nextRule = schedule;
                            nextGroup = group;
                        }
                    }
                }
            }

            return nextRule != null;
        }

        /// <summary>
        /// Refreshes NextDueTime and logs only when its value changes, then queues every group that
        /// CollectDueItems finds due.
        /// </summary>
        internal static bool UpdateNextDueTime() {
            bool result = false;
            DateTime now = DateTime.Now;
            ScheduleRule rule;
            SnapGroup group;
            // MinValue stands for no enabled rule and is also NextDueTime's initial value, so
            // starting with no rules logs nothing here.
            DateTime nextBackup = DateTime.MinValue;

            if(TryGetNextDueItem(now, out rule, out group)) {
                nextBackup = rule.NextRunAfter(now);
            }

            if(nextBackup != NextDueTime) {
                NextDueTime = nextBackup;
                RaiseChanged();

                // When NextDueTime changes to MinValue, no rule was found, so group is null. This
                // branch is the only one that dereferences group.
                if(NextDueTime != DateTime.MinValue && NextDueTime != DateTime.MaxValue) {
                    LogMessage(UiText.fvq() + global::Core.DateTimeFormatter.FormatDate(NextDueTime) + UiText.fvr() + group.Location.EscapedDisplayName() + UiText.fal() + group.BasePath + UiText.ezp(), false);
                }
                else {
                    LogMessage(UiText.fvs(), false);
                }
            }

            foreach (SnapGroup dueGroup in CollectDueItems(now)) {
                global::Core.ScheduleService.Enqueue(dueGroup);
            }

            return result;
        }

        internal static void AddChangedListener(EventHandler<EventArgs> e) {
            changed += e;
        }

        internal static void RemoveChangedListener(EventHandler<EventArgs> e) {
            changed -= e;
        }

        internal static void RaiseChanged() {
            changed?.Invoke(null, new EventArgs());
        }

        /// <summary>
        /// Looks back over a two-minute window: a rule is due when its next run after now minus two
        /// minutes lies after the window start and before now. At 10:00:30 the window starts at
        /// 09:58:30; if that next run is 10:00, the group is queued and LastRun becomes 10:00, so
        /// later calls within the window skip it.
        /// </summary>
        private static List<SnapGroup> CollectDueItems(DateTime now) {
            List<SnapGroup> items = new List<SnapGroup>();
            DateTime windowStart = now.AddMinutes(-2);

            foreach(LocationBase location in Sources) {
                foreach(SnapGroup group in location.SnapGroups) {
                    // Running groups are skipped, so a group is not queued again while its run is
                    // in progress.
                    if(group.IsRunning) {
                        continue;
                    }

                    foreach(ScheduleRule schedule in group.Schedules) {
                        if(!schedule.enabled) {
                            continue;
                        }

                        DateTime due = schedule.NextRunAfter(windowStart);

                        if(due >= now || windowStart >= due || group.LastRun == due) {
                            continue;
                        }

                        group.LastRun = due;
                        group.IsManual = true;
                        RaiseChanged();
                        items.Add(group);

                        // Only the first due rule of a group is taken, so a group is queued at
                        // most once per call.
                        break;
                    }
                }
            }

            return items;
        }

        /// <summary>
        /// Returns MinValue when no rule is enabled, the same value NextDueTime holds in that case.
        /// </summary>
        internal static DateTime GetNextDueTime(DateTime time) {
            DateTime next = DateTime.MinValue;
            ScheduleRule schedule;
            SnapGroup group;

            if(TryGetNextDueItem(time, out schedule, out group)) {
                next = schedule.NextRunAfter(time);
            }

            return next;
        }

        /// <summary>
        /// Only the earliest rule counts: when it lacks wakeToRun, or no rule is enabled, any wake
        /// timer is cancelled even if a later rule has wakeToRun. sched is null only while next
        /// stays MaxValue, and the first test of the condition stops before sched is read.
        /// </summary>
        internal static void UpdateWakeTimer(DateTime time) {
            DateTime next = DateTime.MaxValue;
            ScheduleRule sched;
            SnapGroup group;

            if(TryGetNextDueItem(time, out sched, out group)) {
                next = sched.NextRunAfter(time);
            }

            if(next < DateTime.MaxValue && sched.wakeToRun) {
                if(global::Core.TimerService.GetWakeTime() != next) {
                    // A time less than one minute away is not set; a warning is logged instead,
                    // once per distinct time as tracked in lastWakeWarning, so repeated calls do
                    // not repeat it.
                    if(next >= DateTime.Now.AddMinutes(1)) {
                        if(global::Core.TimerService.SetWakeTimer(next)) {
                            LogMessage(UiText.fvt() + global::Core.DateTimeFormatter.FormatDate(next) + UiText.ezp(), false);
                        }
                    }
                    else {
                        if(next != lastWakeWarning) {
                            LogMessage(UiText.fvu() + global::Core.DateTimeFormatter.FormatDate(next) + UiText.fvv(), false);
                            lastWakeWarning = next;
                        }
                    }
                }
            }
            else {
                if(global::Core.TimerService.CancelWakeTimer()) {
                    LogMessage(UiText.fvw(), false);
                }
            }
        }

        /// <summary>
        /// Returns the newest snapshot timestamp, or MinValue when there are
        /// no snapshots.
        /// </summary>
        internal static DateTime GetLatestSnapshotTime() {
            DateTime latest = DateTime.MinValue;

            // Takes the same three nested locks, in the same order, as TrimMemoryCache.
            lock(Sources) {
                foreach(var location in Sources) {
                    lock(location.SnapGroups) {
                        foreach(var group in location.SnapGroups) {
                            lock(group.Snapshots) {
                                foreach(var snapshot in group.Snapshots) {
                                    if(snapshot.Timestamp > latest) {
                                        latest = snapshot.Timestamp;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return latest;
        }

        internal static DateTime SessionStart = DateTime.Now;
        /// <summary>
        /// Stays null until Initialize, so members that read it, such as the beep methods,
        /// TrimMemoryCache and AppOptions.ShowToolTips, must run after Initialize.
        /// </summary>
        internal static AppEvents Settings = null;
        internal static ImageCache ImageStore = new ImageCache ();
        /// <summary>
        /// Filled by LoadSettingsFile; the Find methods, TrimMemoryCache and GetLatestSnapshotTime
        /// lock it while they walk it.
        /// </summary>
        internal static List<LocationBase> Sources = new List<LocationBase>();
        internal static List<NetworkConnection> Shortcuts = new List<NetworkConnection>();
        private static bool debugMode = false;
        private static readonly string settingsFileName = UiText.fvx();
        private static SettingsFile settingsFile = null;
        /// <summary>
        /// Holds each line written to the journal this session, appended under the writer lock in
        /// file order.
        /// </summary>
        internal static List<string> JournalLines = new List<string>();
        internal static bool JournalEnabled = false;
        private static string lastLogLine = string.Empty;
        private static bool versionChanged = true;
        internal static bool ShuttingDown = false;
        /// <summary>
        /// Three collections indexed by the integer value of SnapSearchType; AddSearchHistory and
        /// ContainsSearchHistory cast the type to pick one.
        /// </summary>
        internal static AutoCompleteStringCollection[] SearchHistories = global::Core.ArrayFactory.CreateArray<AutoCompleteStringCollection>(3);
        internal static DateTime NextDueTime = DateTime.MinValue;
        /// <summary>
        /// Remembers the last wake time warned about in UpdateWakeTimer, so the same warning is not
        /// logged twice in a row.
        /// </summary>
        private static DateTime lastWakeWarning = DateTime.MinValue;

        /// <summary>
        /// The display options as the storage grids read them; ShowToolTips is the program setting.
        /// </summary>
        internal static class AppOptions {
            internal static bool ShowToolTips => Settings.ShowToolTips;

            internal static class ColorScheme {
                internal static System.Drawing.Color UnavailableBackColor => System.Drawing.SystemColors.Control;
            }
        }
    }
}
