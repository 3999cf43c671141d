/*
 * Stores files and byte arrays in one container file: each item's bytes are appended, optionally
 * Deflate-compressed, and an index describing them is written at the end, followed by the index's
 * byte length as text and the Trailer marker. ArchiveFile owns the FileStream and the mode. For
 * Read and Update its constructor calls LoadIndex, which finds the index from the file's tail and
 * leaves the stream where the index begins. ArchiveIndex groups ArchiveEntry records by a date or
 * short-path key and then by folder index. The add methods append data and register entries, the
 * extract and read methods seek to an entry's data, and Close must run to write the index and
 * trailer back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Core;
using System.Globalization;
using System.IO.Compression;
using a;

namespace App.Archiving
{
    #region INTERNAL

    #region CLASSES

    /// <summary>
    /// One instance serves one open archive; Close sets stream and index to null, so apart from
    /// ArchivePath and the static members the instance is finished after Close.
    /// </summary>
    internal class ArchiveFile
    {
        #region ENUMERATIONS

        /// <summary>
        /// Chooses how the constructor opens the file and what Close writes back.
        /// </summary>
        internal enum ArchiveMode
        {
            /// <summary>
            /// With None the constructor opens nothing, so stream stays null and Close does
            /// nothing.
            /// </summary>
            None = 0,
            Read = 1,
            Create = 2,
            Update = 3,
            /// <summary>
            /// Export has the same value as Create, so it creates a new file and writes the index
            /// on Close exactly as Create does.
            /// </summary>
            Export = Create
        }

        /// <summary>
        /// Within this class only ExtractToStream returns one, and only NotFound, Succeeded or
        /// Failed.
        /// </summary>
        internal enum ExtractResult
        {
            Pending = 0,
            Started = 1,
            Opened = 2,
            Reading = 3,
            NotFound = 4,
            Skipped = 5,
            Queued = 6,
            Failed = 7,
            Succeeded = 8
        }

        #endregion ENUMERATIONS

        #region CONSTRUCTORS

        /// <summary>
        /// Mode and path are stored before opening so ArchivePath() is ready for the messages
        /// LoadIndex raises. Create makes or truncates the file and starts an empty index, Read
        /// opens read-only, and Update opens read-write with FileShare.None so no other handle
        /// shares the file while its tail is rewritten.
        /// </summary>
        internal ArchiveFile(string path, ArchiveMode snapAccess)
        {
            Mode = snapAccess;
            archivePath = path;
            // A file whose index cannot be read is not kept open.
            try
            {
                if (snapAccess == ArchiveMode.Create)
                {
                    stream = File.Create(path);
                    index = new ArchiveIndex();
                }
                else if (snapAccess == ArchiveMode.Read)
                {
                    stream = File.OpenRead(path);
                    LoadIndex();
                }
                else if (snapAccess == ArchiveMode.Update)
                {
                    stream = File.Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
                    LoadIndex();
                }
            }
            catch
            {
                stream?.Dispose();
                throw;
            }
        }

        #endregion CONSTRUCTORS

        #region METHODS

        /// <summary>
        /// The tail is 16 hex digits giving the index's byte length, then Trailer, with the index
        /// text just before them. Example: a 300-byte index has the digits 000000000000012C and
        /// starts 300 + trailerLength bytes before the end. Trailer.Length is used as a byte count,
        /// so this lines up only when Trailer's UTF-8 form has one byte per character.
        /// </summary>
        private void LoadIndex()
        {
            var trailerLength = 16 + Trailer.Length;
            var trailerBytes = new byte[trailerLength];
            // Seeking before the file start throws, so a file shorter than trailerLength fails
            // here and the constructor's catch closes it.
            stream.Seek(-trailerLength, SeekOrigin.End);
            stream.Read(trailerBytes, 0, trailerLength);
            var trailerText = Encoding.UTF8.GetString(trailerBytes);
            if (trailerText.EndsWith(Trailer))
            {
                // The first 16 characters of the tail are the length digits.
                var indexLengthText = trailerText.Substring(0, trailerLength - Trailer.Length);
                var indexLength = long.Parse(indexLengthText, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                var indexBytes = new byte[indexLength];
                stream.Seek(-indexLength - trailerLength, SeekOrigin.End);
                stream.Read(indexBytes, 0, (int) indexLength);
                // Seeking back to the index start means data added in Update mode overwrites the
                // old index, and Close writes the new index after that data.
                stream.Seek(-indexLength - trailerLength, SeekOrigin.End);
                index = new ArchiveIndex(Encoding.UTF8.GetString(indexBytes));
                if (Mode == ArchiveMode.Update)
                {
                    // The backup is written before anything changes, so if Close never runs and
                    // the tail is left without a trailer, the next open can still recover the
                    // index through LoadIndexBackup.
                    SaveIndexBackup();
                }
            }
            else
            {
                // Without a trailer the old index length is unknown, so after the backup loads,
                // new data goes after everything already in the file.
                if (LoadIndexBackup())
                {
                    stream.Seek(0, SeekOrigin.End);
                    RaiseFormatted(UiText.flw(), ArchivePath());
                }
                else
                {
                    // Neither the tail nor a backup gave an index; the constructor's catch
                    // disposes the stream before this propagates.
                    throw new ApplicationException(string.Format(UiText.flx(), ArchivePath()));
                }
            }
        }

        /// <summary>
        /// Writes the index text, its UTF-8 byte count and Trailer at the current position, which
        /// after adds is the end of the last data. The count's text form comes from UiText.fly()
        /// and has to parse as the 16 hex digits LoadIndex reads. Disposing the StreamWriter also
        /// disposes the FileStream. A second call does nothing, because stream is then null.
        /// </summary>
        internal void Close()
        {
            if (stream != null)
            {
                if (Mode == ArchiveMode.Read)
                {
                    stream.Dispose();
                }
                else if (Mode == ArchiveMode.Create || Mode == ArchiveMode.Update)
                {
                    var stringInfo = index.Serialize();
                    using (var sw = new StreamWriter(stream, Encoding.UTF8))
                    {
                        var sizeInfo = Encoding.UTF8.GetByteCount(stringInfo);
                        sw.Write(stringInfo);
                        sw.Write(sizeInfo.ToString(UiText.fly(), CultureInfo.InvariantCulture));
                        sw.Write(Trailer);
                        if (Mode == ArchiveMode.Update)
                        {
                            // The new tail can be shorter than the old one. The flush makes
                            // Position count every written byte, and cutting the file there drops
                            // old bytes that would otherwise follow the trailer and hide it from
                            // LoadIndex.
                            sw.Flush();
                            stream.SetLength(stream.Position);
                        }
                    }
                }
                if (Mode == ArchiveMode.Update)
                {
                    // The backup is removed only after the new index and trailer were written; if
                    // writing throws, it stays for the next LoadIndex.
                    RemoveIndexBackup();
                }
                stream = null;
                index = null;
            }
        }

        /// <summary>
        /// Copies the file at longPath to the current stream position and records it under key
        /// shortPath. When rootPath is set, longPath must start with rootPath plus one separator:
        /// with rootPath C:\data and longPath C:\data\docs\a.txt, relativePath is docs\a.txt, whose
        /// folder docs and name a.txt identify the entry.
        /// </summary>
        internal void AddFile(string shortPath, string longPath, bool compressed)
        {
            if (stream == null)
            {
                throw new ApplicationException(string.Format(UiText.flz(), ArchivePath(), longPath));
            }
            if (Mode != ArchiveMode.Create && Mode != ArchiveMode.Update)
            {
                throw new ApplicationException(string.Format(UiText.fma(), ArchivePath()));
            }
            var relativePath = longPath;
            if (rootPath != string.Empty)
            {
                relativePath = relativePath.Substring(rootPath.Length + 1);
            }
            // Entries are kept under the path relative to rootPath, so that is the path looked up.
            if (index.FindEntry(shortPath, relativePath) != null)
            {
                throw new ApplicationException(string.Format(UiText.fmb(), longPath, ArchivePath()));
            }
            var start = stream.Position;
            using (var fs = new FileStream(longPath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                if (compressed)
                {
                    // leaveOpen true keeps the archive stream open; the using block has to end
                    // before Position is read, since disposing the DeflateStream writes its last
                    // compressed bytes.
                    using (var cs = new DeflateStream(stream, CompressionMode.Compress, true))
                    {
                        fs.CopyTo(cs);
                    }
                }
                else fs.CopyTo(stream);
            }
            // This is the number of bytes stored, which for compressed data differs from the
            // file's size on disk that CreateFileEntry records.
            var length = stream.Position - start;
            // The stored length goes to the parameter CreateFileEntry keeps as StartOffset, and
            // start becomes DataOffset.
            index.CreateFileEntry(shortPath, longPath, relativePath, length, start, compressed);
        }

        /// <summary>
        /// Writes one entry to fullPath and restores its times and attributes, returning true only
        /// then. When FileUtil.IsValidFile accepts fullPath, or no entry matches shortPath and
        /// longPath, a message is raised and false returned. CreateNew makes the FileStream throw
        /// if fullPath exists by the time it opens.
        /// </summary>
        internal bool ExtractFile(string shortPath, string longPath, string fullPath)
        {
            var result = false;
            if (FileUtil.IsValidFile(fullPath, 500))
            {
                RaiseFormatted(UiText.fmc(), longPath, shortPath, ArchivePath(), fullPath);
            }
            else
            {
                var entry = index.FindEntry(shortPath, longPath);
                if (entry != null)
                {
                    using (var fs = new FileStream(fullPath, FileMode.CreateNew, FileAccess.Write))
                    {
                        // Exactly entry.Size bytes, the original length, are copied from
                        // DataOffset, through a decompressor when the entry was stored compressed.
                        stream.Seek(entry.DataOffset, SeekOrigin.Begin);
                        if (entry.Compressed)
                        {
                            using (var ds = new DeflateStream(stream, CompressionMode.Decompress, true))
                            {
                                FileUtil.CopyBytes(ds, fs, entry.Size);
                            }
                        }
                        else FileUtil.CopyBytes(stream, fs, entry.Size);
                    }
                    // Times and attributes are set after the using block has closed the file, so
                    // no write through the open handle comes after them.
                    File.SetCreationTime(fullPath, entry.CreationTime);
                    File.SetLastWriteTime(fullPath, entry.LastWriteTime);
                    File.SetAttributes(fullPath, entry.Attributes);
                    result = true;
                }
                else
                {
                    RaiseFormatted(UiText.fmd(), longPath, shortPath, ArchivePath(), fullPath);
                }
            }
            return result;
        }

        /// <summary>
        /// Stores a byte array under key date, named by fullPath; unlike AddFile it strips no
        /// rootPath. CreateEntry derives the entry's times from date, and bytes.Length becomes its
        /// original size.
        /// </summary>
        internal void AddBytes(string date, byte[] bytes, string fullPath, bool compressed)
        {
            if (stream == null)
            {
                throw new ApplicationException(string.Format(UiText.fme(), ArchivePath(), fullPath));
            }
            if (Mode != ArchiveMode.Create && Mode != ArchiveMode.Update)
            {
                throw new ApplicationException(string.Format(UiText.fma(), ArchivePath()));
            }
            if (index.FindEntry(date, fullPath) != null)
            {
                throw new ApplicationException(string.Format(UiText.fmf(), fullPath, ArchivePath()));
            }
            var start = stream.Position;
            using (var ms = new MemoryStream(bytes))
            {
                if (compressed)
                {
                    using (var cs = new DeflateStream(stream, CompressionMode.Compress, true))
                    {
                        ms.CopyTo(cs);
                    }
                }
                else ms.CopyTo(stream);
            }
            var length = stream.Position - start;
            // bytes.Length becomes Size, the stored length becomes StartOffset and start becomes
            // DataOffset.
            index.CreateEntry(date, fullPath, bytes.Length, length, start, compressed);
        }

        /// <summary>
        /// Fills bytes with the entry's original content and returns true; otherwise bytes stays
        /// null, a message is raised and false is returned. The buffer is sized to entry.Size, and
        /// a MemoryStream over a given array cannot grow, so copying more than Size bytes would
        /// throw.
        /// </summary>
        internal bool ReadFileBytes(string date, string fullPath, out byte[] bytes)
        {
            var result = false;
            bytes = null;
            var entry = index.FindEntry(date, fullPath);
            if (entry != null)
            {
                bytes = new byte[entry.Size];
                using (var ms = new MemoryStream(bytes, true))
                {
                    stream.Seek(entry.DataOffset, SeekOrigin.Begin);
                    if (entry.Compressed)
                    {
                        using (var ds = new DeflateStream(stream, CompressionMode.Decompress, true))
                        {
                            FileUtil.CopyBytes(ds, ms, entry.Size);
                        }
                    }
                    else FileUtil.CopyBytes(stream, ms, entry.Size);
                }
                result = true;
            }
            else
            {
                RaiseMessage(UiText.fmg() + fullPath + UiText.fmh() + date + UiText.fmi() + ArchivePath() + UiText.fmj());
            }
            return result;
        }

        /// <summary>
        /// Copies one entry into outStream without touching the file system; FileUtil.CopyExactly
        /// decides between Succeeded and Failed, and a missing entry gives NotFound.
        /// </summary>
        internal ExtractResult ExtractToStream(Stream outStream, string date, string fullPath)
        {
            var result = ExtractResult.NotFound;
            var entry = index.FindEntry(date, fullPath);
            if (entry != null)
            {
                stream.Seek(entry.DataOffset, SeekOrigin.Begin);
                if (entry.Compressed)
                {
                    using (var deflate = new DeflateStream(stream, CompressionMode.Decompress, true))
                    {
                        result = FileUtil.CopyExactly(outStream, deflate, entry.Size) ? ExtractResult.Succeeded : ExtractResult.Failed;
                    }
                }
                else result = FileUtil.CopyExactly(outStream, stream, entry.Size) ? ExtractResult.Succeeded : ExtractResult.Failed;
            }
            return result;
        }

        internal string ArchivePath()
        {
            return archivePath;
        }

        /// <summary>
        /// The backup sits beside the archive: its path is the archive path with UiText.fmk()
        /// appended.
        /// </summary>
        private string IndexBackupPath()
        {
            return ArchivePath() + UiText.fmk();
        }

        /// <summary>
        /// Saves the index as it was when opened, in the same text form Close writes before the
        /// length and trailer.
        /// </summary>
        private void SaveIndexBackup()
        {
            File.WriteAllText(IndexBackupPath(), index.Serialize(), Encoding.UTF8);
        }

        /// <summary>
        /// Replaces index only when FileUtil.IsValidFile accepts the backup path; otherwise index
        /// is left unchanged and false tells LoadIndex to give up.
        /// </summary>
        private bool LoadIndexBackup()
        {
            var loaded = false;
            if (FileUtil.IsValidFile(IndexBackupPath(), 500))
            {
                index = new ArchiveIndex(File.ReadAllText(IndexBackupPath(), Encoding.UTF8));
                loaded = true;
            }
            return loaded;
        }

        private void RemoveIndexBackup()
        {
            FileUtil.DeleteFile(IndexBackupPath(), true);
        }

        private static void RaiseMessage(string message)
        {
            RaiseNotified(new ArchiveMessageArgs(message));
        }

        /// <summary>
        /// Static, so every ArchiveFile, and ArchiveIndex through RaiseFormatted, reports to the
        /// same subscribers; the sender is always null.
        /// </summary>
        internal static event EventHandler<ArchiveMessageArgs> Notified;

        internal static void RaiseNotified(ArchiveMessageArgs e)
        {
            Notified?.Invoke(null, e);
        }

        /// <summary>
        /// args fill format's placeholders through string.Format, which throws if format refers to
        /// more arguments than are given.
        /// </summary>
        internal static void RaiseFormatted(string format, params object[] args)
        {
            RaiseMessage(string.Format(format, args));
        }

        /// <summary>
        /// Returns the index's top-level keys, the date or shortPath values entries were stored
        /// under, not folder names.
        /// </summary>
        internal List<string> ListFiles()
        {
            return index.ListFolders();
        }

        /// <summary>
        /// Extracts every entry below destinationFolder, keeping each entry's relative folder. All
        /// entries must share one key; with any other count it throws, naming that count.
        /// </summary>
        internal void ExtractAll(string destinationFolder)
        {
            var folders = index.ListPaths();
            var roots = index.ListFolders();
            if (roots.Count != 1)
            {
                throw new ApplicationException(string.Format(UiText.fml(), roots.Count));
            }
            var root = roots[0];
            // basePath is the full destination path with exactly one trailing separator, e.g. out
            // under current folder C:\work gives C:\work\out\; the separator keeps
            // C:\work\out2\... from passing the check below.
            var basePath = Path.GetFullPath(string.IsNullOrEmpty(destinationFolder) ? "." : destinationFolder)
                               .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                           + Path.DirectorySeparatorChar;
            foreach (var folder in folders)
            {
                var fullPath = Path.Combine(destinationFolder, folder);
                // Entry paths that resolve outside basePath are skipped: ..\x.txt resolves to
                // C:\work\x.txt, and a rooted entry path replaces destinationFolder in
                // Path.Combine, so neither starts with basePath. Case is ignored.
                if (!Path.GetFullPath(fullPath).StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                // The parent folders are created first because ExtractFile opens fullPath with
                // CreateNew, which needs its folder to exist.
                Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
                ExtractFile(root, folder, fullPath);
            }
        }

        /// <summary>
        /// Marks the end of a complete archive; Close writes it last and LoadIndex looks for it in
        /// the file's last bytes.
        /// </summary>
        private static readonly string Trailer = UiText.fmm();

        #endregion METHODS

        #region INTERNALS

        /// <summary>
        /// Carries one message text to Notified subscribers.
        /// </summary>
        internal class ArchiveMessageArgs : EventArgs
        {
            #region CONSTRUCTORS

            internal ArchiveMessageArgs(string message)
            {
                SetMessage(message);
            }

            #endregion CONSTRUCTORS

            #region METHODS

            internal string GetMessage()
            {
                return message;
            }

            internal void SetMessage(string value)
            {
                message = value;
            }

            private string message;

            #endregion METHODS
        }

        #endregion INTERNALS

        #region FIELDS

        /// <summary>
        /// When not empty, AddFile removes this prefix and one separator from every longPath, so it
        /// must be set before adding and be a prefix of each path added.
        /// </summary>
        internal string rootPath = string.Empty;
        /// <summary>
        /// Set by the constructor; LoadIndex, Close and the add methods branch on it.
        /// </summary>
        internal ArchiveMode Mode;
        private readonly string archivePath = string.Empty;
        /// <summary>
        /// Null for None mode and after Close; its position is where the next added data goes.
        /// </summary>
        private FileStream stream;
        /// <summary>
        /// Null until the constructor or LoadIndex sets it, and again after Close.
        /// </summary>
        private ArchiveIndex index;

        #endregion FIELDS
    }

    #endregion CLASSES

    #region CLASSES

    /// <summary>
    /// One stored item: name, index into the ArchiveIndex folder list, times, attributes, original
    /// Size, DataOffset where its bytes start, and StartOffset, which the add methods fill with the
    /// stored byte count.
    /// </summary>
    internal class ArchiveEntry
    {
        #region CONSTRUCTORS

        internal ArchiveEntry()
        {
        }

        /// <summary>
        /// Rebuilds an entry from Serialize output: fields split on '|', each divided into key and
        /// value by PairParser.SplitFirstWord. Unknown keys are ignored and missing ones keep the
        /// field defaults, such as FolderIndex -1. Numbers parse with NumberStyles.None, so a sign
        /// or blank throws FormatException.
        /// </summary>
        internal ArchiveEntry(string dataString)
        {
            string key;
            string value;
            var fields = dataString.Split(Separator);
            foreach (var field in fields)
            {
                if (PairParser.SplitFirstWord(field, out key, out value))
                {
                    if (key == UiText.fmx())
                    {
                        // The name is stored as Base64, so separator characters in file names
                        // cannot split the record.
                        FileName = PairParser.DecodeBase64(value);
                    }
                    else if (key == UiText.fmy())
                    {
                        FolderIndex = int.Parse(value, NumberStyles.None, CultureInfo.InvariantCulture);
                    }
                    else if (key == UiText.fmz())
                    {
                        CreationTime = PairParser.ParseDateTime(value);
                    }
                    else if (key == UiText.fna())
                    {
                        LastWriteTime = PairParser.ParseDateTime(value);
                    }
                    else if (key == UiText.fnb())
                    {
                        Attributes = (FileAttributes) int.Parse(value, NumberStyles.None, CultureInfo.InvariantCulture);
                    }
                    else if (key == UiText.fnc())
                    {
                        Size = long.Parse(value, NumberStyles.None, CultureInfo.InvariantCulture);
                    }
                    else if (key == UiText.fnd())
                    {
                        Compressed = bool.Parse(value);
                    }
                    else if (key == UiText.fne())
                    {
                        DataOffset = long.Parse(value, NumberStyles.None, CultureInfo.InvariantCulture);
                    }
                    else if (key == UiText.fnf())
                    {
                        StartOffset = long.Parse(value, NumberStyles.None, CultureInfo.InvariantCulture);
                    }
                }
            }
        }

        #endregion CONSTRUCTORS

        #region METHODS

        /// <summary>
        /// Writes each field under the same UiText key the constructor tests; fields are joined by
        /// UiText.eto(), which has to match the Separator the constructor splits on for an entry to
        /// read back.
        /// </summary>
        internal string Serialize()
        {
            return string.Empty 
                          + PairParser.AppendText(UiText.fmx(), PairParser.EncodeBase64(FileName))
                          + UiText.eto() + PairParser.AppendLong(UiText.fmy(), FolderIndex) + UiText.eto() 
                          + PairParser.AppendText(UiText.fmz(), PairParser.FormatDateTime(CreationTime)) + UiText.eto() 
                          + PairParser.AppendText(UiText.fna(), PairParser.FormatDateTime(LastWriteTime)) + UiText.eto() 
                          + PairParser.AppendLong(UiText.fnb(), (int) Attributes) + UiText.eto() 
                          + PairParser.AppendLong(UiText.fnc(), Size) 
                          + UiText.eto() + PairParser.AppendValue(UiText.fnd(), Compressed) 
                          + UiText.eto() + PairParser.AppendLong(UiText.fne(), DataOffset) 
                          + UiText.eto() + PairParser.AppendLong(UiText.fnf(), StartOffset);
        }
        #endregion METHODS
        #region FIELDS
        private const char Separator = '|';
        internal string FileName = string.Empty;
        /// <summary>
        /// -1 remains only for an entry read without a folder key; the add paths always set an
        /// index from GetOrAddFolder.
        /// </summary>
        internal int FolderIndex = -1;
        internal DateTime CreationTime = DateTime.MinValue;
        internal DateTime LastWriteTime = DateTime.MinValue;
        internal FileAttributes Attributes;
        internal long Size;
        internal bool Compressed;
        internal long DataOffset;
        internal long StartOffset;
        private const string FileNameTag = "fN";
        private const string FolderIndexTag = "fDI";
        private const string CreationTimeTag = "fCT";
        private const string LastWriteTimeTag = "fLWT";
        private const string AttributesTag = "fA";
        private const string LengthTag = "fL";
        private const string CompressedTag = "c";
        private const string StreamOffsetTag = "sO";
        private const string StreamLengthTag = "sL";
        #endregion FIELDS
    }

    /// <summary>
    /// Holds the folder list and, per key (a date or short path), the entries grouped by folder
    /// index. In text, records are split on '§', fields within a record on '¦', and each entry's
    /// own fields on '|'.
    /// </summary>
    internal class ArchiveIndex
    {
        #region CONSTRUCTORS
        internal ArchiveIndex()
        {
        }

        /// <summary>
        /// Folder records are appended in order, so an entry's FolderIndex refers to the folder's
        /// position in the text; folderLookup.Add throws ArgumentException on a repeated folder
        /// name. Inside an entries record each date field sets the key for the entry fields after
        /// it, so order matters, and entries before any date field go under the empty string.
        /// </summary>
        internal ArchiveIndex(string dataString)
        {
            string key;
            string value;
            var date = string.Empty;
            var records = dataString.Split(RecordSeparator);
            foreach (var record in records)
            {
                if (PairParser.SplitFirstWord(record, out key, out value))
                {
                    if (key == UiText.fmp())
                    {
                        var dir = PairParser.DecodeBase64(value);
                        folders.Add(dir);
                        folderLookup.Add(dir, folders.Count - 1);
                    }
                    else if (key == UiText.fmq())
                    {
                        var fields = value.Split(FieldSeparator);
                        foreach (var field in fields)
                        {
                            string fieldKey;
                            string fieldValue;
                            if (PairParser.SplitFirstWord(field, out fieldKey, out fieldValue))
                            {
                                if (fieldKey == UiText.fmr())
                                {
                                    date = fieldValue;
                                }
                                else if (fieldKey == UiText.fms())
                                {
                                    AddEntry(date, new ArchiveEntry(fieldValue));
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion CONSTRUCTORS

        #region METHODS
        /// <summary>
        /// Linear, case-insensitive search using the current culture; returns -1 when no folder
        /// matches.
        /// </summary>
        private int FolderIndexOf(string folder)
        {
            var i = 0;
            for (; i < folders.Count; i++)
            {
                if (string.Compare(folder, folders[i], true) == 0)
                {
                    break;
                }
            }
            if (i >= folders.Count)
            {
                return -1;
            }
            return i;
        }

        /// <summary>
        /// A folder is added only when no case-insensitive match exists, so folderLookup gets no
        /// duplicate key from here. Indexes already handed out stay valid because the list only
        /// grows.
        /// </summary>
        private int GetOrAddFolder(string folder)
        {
            var folderIndex = FolderIndexOf(folder);
            if (folderIndex == -1)
            {
                folders.Add(folder);
                folderIndex = folders.Count - 1;
                folderLookup.Add(folder, folderIndex);
            }
            return folderIndex;
        }

        /// <summary>
        /// Two-level insert by key and then folder index, creating each level on first use.
        /// Duplicates are not checked here; AddFile and AddBytes call FindEntry first.
        /// </summary>
        private void AddEntry(string date, ArchiveEntry entry)
        {
            var folderIndex = entry.FolderIndex;
            if (entries.ContainsKey(date))
            {
                var files = entries[date];
                if (files.ContainsKey(folderIndex))
                {
                    files[folderIndex].Add(entry);
                }
                else
                {
                    files.Add(folderIndex, new List<ArchiveEntry> { entry });
                }
            }
            else
            {
                var files = new Dictionary<int, List<ArchiveEntry>>();
                files.Add(folderIndex, new List<ArchiveEntry> { entry });
                entries.Add(date, files);
            }
        }

        /// <summary>
        /// Folder records come first, each UiText.fmt() plus the Base64 name, so a folder's
        /// position in the text equals its index, which the constructor relies on. Then each key
        /// gets one record: UiText.fmu(), UiText.fmv() and the key, then every entry as '¦',
        /// UiText.fmw() and its fields. The capacity sums are only starting sizes, assuming 100
        /// characters per entry.
        /// </summary>
        internal string Serialize()
        {
            var result = string.Empty;
            var capacity = 0;
            foreach (var d in folders)
            {
                capacity += UiText.fmt().Length + d.Length + 1;
            }
            var sb = new StringBuilder(string.Empty, capacity);
            foreach (var d in folders)
            {
                if (sb.Length > 0)
                {
                    sb.Append(RecordSeparator);
                }
                sb.Append(UiText.fmt() + PairParser.EncodeBase64(d));
            }
            result += sb.ToString();
            capacity = 0;
            foreach (var t in entries.Keys)
            {
                foreach (var d in entries[t].Keys)
                {
                    capacity += UiText.fmu().Length + entries[t][d].Count * 100 + 1;
                }
            }
            sb = new StringBuilder(string.Empty, capacity);
            foreach (var t in entries.Keys)
            {
                // Every key record starts with RecordSeparator, which also divides it from the
                // folder records before it.
                sb.Append(RecordSeparator);
                sb.Append(UiText.fmu());
                sb.Append(UiText.fmv());
                sb.Append(t);
                foreach (var d in entries[t].Keys)
                {
                    foreach (var entry in entries[t][d])
                    {
                        sb.Append(FieldSeparator);
                        sb.Append(UiText.fmw());
                        sb.Append(entry.Serialize());
                    }
                }
            }
            result += sb.ToString();
            return result;
        }

        /// <summary>
        /// The key must match exactly; folder and file name compare ignoring case. Example:
        /// longPath docs\a.txt is looked up in folder docs under name a.txt, while a path with no
        /// folder gives an empty directory name, matching only a folder stored as empty. Returns
        /// the first match or null.
        /// </summary>
        internal ArchiveEntry FindEntry(string date, string longPath)
        {
            ArchiveEntry result = null;
            if (entries.ContainsKey(date))
            {
                var files = entries[date];
                var dirIndex = -1;
                var directoryName = Path.GetDirectoryName(longPath);
                for (var i = 0; i < folders.Count; i++)
                {
                    if (string.Compare(folders[i], directoryName, true) == 0)
                    {
                        dirIndex = i;
                        break;
                    }
                }
                if (dirIndex > -1 && files.ContainsKey(dirIndex))
                {
                    var folderEntries = files[dirIndex];
                    if (folderEntries != null)
                    {
                        var fileName = Path.GetFileName(longPath);
                        foreach (var entry in folderEntries)
                        {
                            if (string.Compare(entry.FileName, fileName, true) == 0)
                            {
                                result = entry;
                                break;
                            }
                        }
                    }
                }
            }
            return result;
        }

        internal List<string> ListFolders()
        {
            return entries.Keys.ToList();
        }

        /// <summary>
        /// Rebuilds each entry's path from its folder and FileName, e.g. docs and a.txt give
        /// docs\a.txt, in key, folder-index and insertion order.
        /// </summary>
        internal List<string> ListPaths()
        {
            var result = new List<string>();
            foreach (var t in entries.Keys)
            {
                foreach (var d in entries[t].Keys)
                {
                    foreach (var entry in entries[t][d])
                    {
                        var fullPath = Path.Combine(folders[entry.FolderIndex], entry.FileName);
                        result.Add(fullPath);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Metadata is read from longPath, while the folder comes from name, the rootPath-relative
        /// path, so lookups by relative path find the entry. Only the FileInfo constructor is
        /// inside the try: if it throws, a message is raised and null returned without adding
        /// anything.
        /// </summary>
        internal ArchiveEntry CreateFileEntry(string shortPath, string longPath, string name, long length, long offset, bool compressed)
        {
            FileInfo fileInfo = null;
            try
            {
                fileInfo = new FileInfo(longPath);
            }
            catch (Exception ex)
            {
                ArchiveFile.RaiseFormatted(UiText.fmn(), longPath, ex.Message);
                return null;
            }
            // Size is the length on disk; length, the stored byte count, goes to StartOffset and
            // offset to DataOffset.
            var entry = new ArchiveEntry
                          {
                              FileName = Path.GetFileName(longPath),
                              FolderIndex = GetOrAddFolder(Path.GetDirectoryName(name)),
                              CreationTime = fileInfo.CreationTime,
                              LastWriteTime = fileInfo.LastWriteTime,
                              Attributes = fileInfo.Attributes,
                              Size = fileInfo.Length,
                              StartOffset = length,
                              DataOffset = offset,
                              Compressed = compressed
                          };
            AddEntry(shortPath, entry);
            return entry;
        }

        /// <summary>
        /// Records bytes stored by AddBytes, taking name and folder from shortPath. date must match
        /// the exact format UiText.fmo(), or ParseExact throws FormatException before anything is
        /// added.
        /// </summary>
        internal ArchiveEntry CreateEntry(string date, string shortPath, long length,
            long offset, long offsetFiles, bool compressed)
        {
            var entry = new ArchiveEntry
                          {
                              FileName = Path.GetFileName(shortPath),
                              FolderIndex = GetOrAddFolder(Path.GetDirectoryName(shortPath)),
                              CreationTime = DateTime.ParseExact(date, UiText.fmo(), CultureInfo.InvariantCulture),
                              Attributes = FileAttributes.Normal,
                              Size = length,
                              StartOffset = offset,
                              DataOffset = offsetFiles,
                              Compressed = compressed
                          };
            // Set after the initializer, which cannot read the new entry's own CreationTime.
            entry.LastWriteTime = entry.CreationTime;
            AddEntry(date, entry);
            return entry;
        }

        #endregion METHODS

        #region FIELDS

        private const char RecordSeparator = '§';
        private const char FieldSeparator = '¦';
        /// <summary>
        /// Filled alongside folders with the same indexes, though folder lookups here scan folders
        /// instead.
        /// </summary>
        private Dictionary<string, int> folderLookup = new Dictionary<string, int>();
        private List<string> folders = new List<string>();
        /// <summary>
        /// Key, then folder index, then entries in insertion order.
        /// </summary>
        private Dictionary<string, Dictionary<int, List<ArchiveEntry>>> entries = new Dictionary<string, Dictionary<int, List<ArchiveEntry>>>();

        #endregion FIELDS
    }

    #endregion CLASSES
    #endregion INTERNAL
}
