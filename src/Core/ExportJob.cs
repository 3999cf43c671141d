/*
 * Builds an export archive from the storage rows the user checked: a text description of the
 * checked locations, their checked groups and checked snapshots, followed by the file of each
 * checked snapshot. Start stores the checked list and target path before handing off to the base
 * class. Execute reads both, so Start has to run first. Execute first calls GetData, which
 * produces the description text, the list of snapshot files and the counts for the final message.
 * It then writes everything into an ArchiveFile. Between files it checks for a stop request, and
 * it deletes the archive if the run was cancelled. While Execute runs, every message from
 * ArchiveFile's static Notified event is logged and reported as an error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using a;
using App.Archiving;
using App.Filtering;
using DriveSnap.Providers;

namespace Core
{
    internal class ExportJob : Job
    {
        /// <summary>
        /// Set by Start and read by GetData and isItemInList.
        /// </summary>
        private List<StorageNode> checkedItems;


        internal void Start(List<StorageNode> itemDataList, string dirpath)
        {
            this.checkedItems = itemDataList;
            this.archivePath = dirpath;
            base.StartProcess();
        }

        /// <summary>
        /// Items are matched by their wrapped node (GetNode), not by the StorageNode wrapper, so
        /// GetData can build fresh wrappers around a group or snapshot just for this lookup. The
        /// lookup is a linear scan, so GetData costs checked-items times nodes visited.
        /// </summary>
        bool isItemInList(StorageNode item)
        {
            foreach (StorageNode checkedItem in checkedItems)
            {
                if (item.GetNode() == checkedItem.GetNode())
                    return true;
            }

            return false;
        }

        internal override void Execute()
        {
            List<string> hashedFilePathList;
            int numCheckedDrives, numCheckedDecks, numHashed;
            // The counts gathered here are only used in the success message; the file list drives
            // the loop below.
            string data = GetData(out hashedFilePathList, out numCheckedDrives, out numCheckedDecks, out numHashed);

            // Notified is static, so the handler is removed again after the try block; a new
            // delegate over the same target and method compares equal, which lets the removal
            // match.
            ArchiveFile.Notified += new EventHandler<ArchiveFile.ArchiveMessageArgs>(OnProgress);

            ArchiveFile archive = null;
            try
            {
                archive = new ArchiveFile(this.archivePath, ArchiveFile.ArchiveMode.Export);
                archive.rootPath = CacheManager.DataFolder;
                string filesFolder = CacheManager.GetFilesFolder();
                // The same timestamp string is passed as the first argument to AddBytes and to
                // every AddFile call, so the description and all files share it.
                string tempDateTime = DateTime.Now.ToString(UiText.fmo());
                byte[] dataAsBytes = Encoding.UTF8.GetBytes(data);
                archive.AddBytes(tempDateTime, dataAsBytes, UiText.fds(), true);

                bool cancelled = false;

                // A stop request is checked before each file. A break leaves cancelled true, which
                // selects the error path and deletion below.
                foreach (string filepath in hashedFilePathList)
                {
                    cancelled = this.MustStopProcess();
                    if (cancelled)
                        break;

                    archive.AddFile(tempDateTime, Path.Combine(filesFolder, filepath), true);
                }

                // The archive is closed before a cancelled one is deleted.
                archive.Close();

                if (!cancelled)
                {
                    MethodEnd(UiText.hep() + Environment.NewLine +
                        UiText.fju() + this.archivePath + UiText.fto() + Environment.NewLine +
                        UiText.heq() + TextFormatter.FormatCount(UiText.fut(), numCheckedDrives) + UiText.eqf() +
                        TextFormatter.FormatCount(UiText.fuu(), numCheckedDecks) + UiText.eqf() +
                        TextFormatter.FormatCount(UiText.flb(), numHashed) + UiText.ezp());
                }
                else
                {
                    MethodError(UiText.her() + Environment.NewLine +
                        UiText.fju() + this.archivePath + UiText.fto() + Environment.NewLine +
                        UiText.hdw());

                    FileUtil.DeleteFile(this.archivePath, true);
                }
            }
            catch (Exception ex)
            {
                // Any exception from opening, adding to or closing the archive lands here. archive
                // is still null if the constructor threw, so the null-conditional call below skips
                // Close.
                MethodError(UiText.hes() + this.archivePath + UiText.gzd() + ex.Message);
                // A file that could not be added leaves the archive open; it is closed all the same.
                archive?.Close();
            }

            ArchiveFile.Notified -= new EventHandler<ArchiveFile.ArchiveMessageArgs>(OnProgress);
        }

        private void OnProgress(object sender, ArchiveFile.ArchiveMessageArgs e)
        {
            CacheManager.LogMessage(e.GetMessage(), false);
            MethodError(e.GetMessage());
        }

        /// <summary>
        /// Only checked items that wrap a LocationBase start an entry. Groups and snapshots are
        /// reached through their location and are kept only when they are themselves checked.
        /// Example: a checked location with groups A and B, where only A and A's snapshot s1 are
        /// checked, gives 1 drive, 1 deck, 1 hashed and a file list of just s1.FileName().
        /// </summary>
        private string GetData(out List<string> hashedFilePathList, out int numCheckedDrives, out int numCheckedDecks, out int numHashed)
        {
            string data = string.Empty;

            hashedFilePathList = new List<string>();
            numCheckedDrives = numCheckedDecks = numHashed = 0;
            foreach (StorageNode item in checkedItems)
            {
                LocationBase location;
                if ((location = item.GetNode() as LocationBase) != null)
                {
                    numCheckedDrives++;
                    // The copy gets a new empty group list, so the original location's list is
                    // left untouched and only checked groups are serialized.
                    LocationBase locationCopy = location.Reconstruct(true);
                    locationCopy.Expanded = true;
                    locationCopy.SnapGroups = new List<SnapGroup>();
                    foreach (SnapGroup group in location.SnapGroups)
                    {
                        if (isItemInList(new StorageNode(group)))
                        {
                            numCheckedDecks++;
                            // Groups are copied by a serialize round trip. Snapshots, by contrast,
                            // are added as the original instances.
                            SnapGroup groupCopy = new SnapGroup(group.Serialize(true));
                            groupCopy.Expanded = true;
                            locationCopy.SnapGroups.Add(groupCopy);
                            groupCopy.Snapshots = new List<Snapshot>();
                            foreach (Snapshot snapshot in group.Snapshots)
                            {
                                if (isItemInList(new StorageNode(snapshot)))
                                {
                                    numHashed++;
                                    groupCopy.Snapshots.Add(snapshot);
                                    hashedFilePathList.Add(snapshot.FileName());
                                }
                            } // end foreach
                        }
                    } // end foreach

                    // Entries are separated by a newline, with none before the first.
                    if (!String.IsNullOrEmpty(data))
                        data += Environment.NewLine;

                    // The type tests run in this order. A location matching none of them gets no
                    // prefix, but its serialized text is still appended.
                    if (location is RemovableVolume)
                        data += UiText.fvh();
                    else if (location is FolderLocation)
                        data += UiText.fvi();
                    else if (location is FixedVolume)
                        data += UiText.fvj();
                    data += locationCopy.Serialize(true);
                }
            } // end foreach

            return data;
        }

        private string archivePath = string.Empty;
    } // end class
} // end namespace
