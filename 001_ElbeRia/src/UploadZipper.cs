/*
 * Packs an upload item's files into one temporary zip archive and records its path and size on the
 * item. An archive that already exists at ZipFileName is reused, so a retry after a later failure
 * does not zip again. Any error except a thread abort is logged and gives false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using ElbeRia.Core;
using ElbeRia.Core.Upload;
using ElbeRia.Helpers;
using System.IO;
using System.Threading;

public sealed class UploadZipper
{
    public UploadZipper() { }

    public static bool ZipItemFiles(UploadItem item)
    {
        try
        {
            // Status becomes Zipping before any work, and the caller relies on this to go on to
            // the upload step.
            item.Status = ItemUploadStatus.Zipping;

            if (string.IsNullOrEmpty(item.ZipFileName) || !File.Exists(item.ZipFileName))
            {
                // GetTempFileName creates an empty file under a unique name. It is deleted so
                // File.Create below can write a fresh archive at that path.
                var zipFile = Path.GetTempFileName();

                File.Delete(zipFile);

                using (var zip = new ZipOutputStream(File.Create(zipFile)))
                {
                    // Zip64 extensions are turned off for all entries.
                    zip.UseZip64 = UseZip64.Off;

                    var fileNames = new Dictionary<string, int>();

                    // Files are sorted by local path, so duplicate names are numbered in a stable
                    // order.
                    foreach (var file in item.FilesToUpload.OrderBy(a => a.LocalFileName))
                    {
                        var originalName = Path.GetFileName(file.LocalFileName);
                        var nameWithoutExtension = Path.GetFileNameWithoutExtension(file.LocalFileName);
                        var extension = Path.GetExtension(file.LocalFileName);

                        var entryIndex = 0;

                        // Files with the same name from different folders get a counter, so three
                        // files named a.txt become a.txt, a(1).txt and a(2).txt.
                        if (fileNames.ContainsKey(originalName))
                        {
                            var value = fileNames[originalName] + 1;
                            fileNames[originalName] = value;

                            entryIndex = value;
                        }
                        else
                            fileNames.Add(originalName, 0);

                        var entryName = nameWithoutExtension + (entryIndex == 0 ? String.Empty : String.Concat("(", entryIndex, ")")) + extension;

                        // Files with a non-empty FolderName go under a Files/ prefix, and the rest
                        // sit at the archive root.
                        var entry = new ZipEntry((file.FolderName.Equals(String.Empty) ? String.Empty : "Files/") + entryName);

                        zip.PutNextEntry(entry);

                        using (var fs = new FileStream(file.LocalFileName, FileMode.Open, FileAccess.Read))
                        {
                            fs.CopyTo(zip);
                            fs.Close();
                        }

                        zip.CloseEntry();
                    }

                    zip.Finish();
                    zip.Close();
                }

                // Path and size are recorded only after the archive is complete, so a failed zip
                // leaves ZipFileName unset or unchanged.
                item.ZipFileName = zipFile;
                item.ZipFileSize = new FileInfo(zipFile).Length;

                //Force notification
                Singletons.SaveSingleton<UploadQueue>();
            }

            return true;
        }
        catch (ThreadAbortException)
        {
            throw;
        }
        catch (Exception exception)
        {
            ErrorHandler.WriteError(exception);
            return false;
        }
    }
}
