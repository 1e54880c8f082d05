/*
 * Scans a folder the user chooses for .dwg files, reads project-link data stored in each drawing,
 * and writes a CSV report saying whether the referenced project file exists. Run calls AskFolder,
 * then GetFileInfos, which opens each drawing through CadUtils and tries two stored formats, then
 * CreateReport, which resolves and checks each project path. One format is read as tagged binary
 * chunks from an Xrecord. The other is found by searching the text from CadUtils.GetObjectDump.
 * commandLineVer_ chooses between dialogs and command-line prompts and messages.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using System.IO;

namespace DorlaRix
{
    public class DwgPrjChecker
    {
        /// <summary>
        /// Zero means dialog mode (folder picker and message boxes); any other value means
        /// command-line prompts and editor messages.
        /// </summary>
        int commandLineVer_;

        public DwgPrjChecker(int commandLineVer)
        {
            commandLineVer_ = commandLineVer;
        }

        /// <summary>
        /// Returns an empty string on cancel, and Run treats that as a request to stop. Typed text
        /// is returned unchecked; Run reports a folder that cannot be listed.
        /// </summary>
        string AskFolder()
        {
            if (commandLineVer_ == 0)
            {
                FolderPicker folderPicker = new FolderPicker();
                bool? res = folderPicker.ShowDialog();
                if (res != true)
                {
                    return string.Empty;
                }
                return folderPicker.ResultPath;
            }
            else
            {
                PromptResult pr = CadUtils.AskString("Select folder:");
                if (pr.Status != PromptStatus.OK)
                {
                    return string.Empty;
                }
                return pr.StringResult;
            }
        }

        /// <summary>
        /// Looks for MAGI_DICTIONARY and tries MAGI_PROJECT_DATA2, MAGI_PROJECT_DATA and MAGI_DATA
        /// in that order. A record that exists but dumps to empty text moves on to the next name; a
        /// record that is absent ends the search with null. The result is the record name, a
        /// newline, then the dump.
        /// </summary>
        static string GetHpvDictionaryDump(Database db)
        {
            ObjectId dictObjId = CadUtils.GetNamedObjectDictEntry(db.NamedObjectsDictionaryId, "MAGI_DICTIONARY");
            if (!dictObjId.IsValid)
            {
                return null;
            }

            string[] recList = { "MAGI_PROJECT_DATA2", "MAGI_PROJECT_DATA", "MAGI_DATA" };
            foreach (string recName in recList)
            {
                ObjectId xrecObjId = CadUtils.GetNamedObjectDictEntry(dictObjId, recName);
                if (!xrecObjId.IsValid)
                {
                    return null;
                }

                string dump = CadUtils.GetObjectDump(xrecObjId);
                if (string.IsNullOrEmpty(dump))
                {
                    continue;
                }

                return recName + "\n" + dump;
            }

            return null;
        }

        /// <summary>
        /// Gives each drawing one row per stored format found, so a drawing holding both formats
        /// yields two rows. A drawing that cannot be read or holds neither format gets one row with
        /// only DwgFilePathName set, and that row later reports Data not found.
        /// </summary>
        static List<FileInfo> GetFileInfos(string[] dwgFilePathNames)
        {
            List<FileInfo> fileInfos = new List<FileInfo>();

            foreach (string dwgFilePathName in dwgFilePathNames)
            {
                int prevFilesInfoCount = fileInfos.Count;

                Database db = CadUtils.GetDatabase(dwgFilePathName);
                if (db != null)
                {
                    FileInfo hpvFileInfo = GetHpvFileInfo(dwgFilePathName, db);
                    if (hpvFileInfo != null)
                    {
                        fileInfos.Add(hpvFileInfo);
                    }

                    FileInfo mceFileInfo = GetMceFileInfo(dwgFilePathName, db);
                    if (mceFileInfo != null)
                    {
                        fileInfos.Add(mceFileInfo);
                    }
                }

                // An unchanged count means neither lookup added a row for this drawing.
                if (prevFilesInfoCount == fileInfos.Count)
                {
                    fileInfos.Add(new FileInfo() { DwgFilePathName = dwgFilePathName });
                }
            }

            return fileInfos;
        }

        /// <summary>
        /// Takes the project name from the chunk tagged 1501 and the relative path from the chunk
        /// tagged 1560 in the MAGIEX1 Xrecord under BelviLix-E. Returns null when the record is
        /// missing, is not an Xrecord, or has no name. An empty relative path is kept, which makes
        /// BuildPrjFilePathName search upward.
        /// </summary>
        static FileInfo GetMceFileInfo(string dwgFilePathName, Database db)
        {
            ObjectId objId = CadUtils.GetNamedObjectDictObjId(db, "BelviLix-E", "MAGIEX1");
            if (!objId.IsValid)
            {
                return null;
            }

            using (Transaction tm = db.TransactionManager.StartTransaction())
            {
                using (DBObject obj = tm.GetObject(objId, OpenMode.ForRead))
                {
                    if (obj == null)
                    {
                        return null;
                    }

                    Xrecord xrec = obj as Xrecord;
                    if (xrec == null)
                    {
                        return null;
                    }

                    string prjName = CadUtils.GetRBufString(xrec.Data, 1501);
                    if (string.IsNullOrEmpty(prjName))
                    {
                        return null;
                    }

                    string prjRelativeFilePath = CadUtils.GetRBufString(xrec.Data, 1560);
                    return new FileInfo()
                    {
                        DwgFilePathName = dwgFilePathName,
                        PrjName = prjName,
                        PrjRelativeFilePath = prjRelativeFilePath,
                        PrjExt = ".mep"
                    };
                }
            }
        }

        /// <summary>
        /// Returns null when there is no dump or no name. The relative path may be empty.
        /// </summary>
        static FileInfo GetHpvFileInfo(string dwgFilePathName, Database db)
        {
            // Extract required settings record from dictionary dump
            string dictDump = GetHpvDictionaryDump(db);
            if (string.IsNullOrEmpty(dictDump))
            {
                return null;
            }

            // Extract project name from dictionary dump
            string prjName = ExtractPrjName(dictDump);
            if (string.IsNullOrEmpty(prjName))
            {
                return null;
            }

            return new FileInfo()
            {
                DwgFilePathName = dwgFilePathName,
                PrjName = prjName,
                PrjRelativeFilePath = ExtractRelativePrjFilePath(dictDump),
                PrjExt = ".epj"
            };
        }

        /// <summary>
        /// With a relative path, combines it with the drawing's folder and normalises it with
        /// GetFullPath, without checking that the file exists. Without one, checks the drawing's
        /// folder and then each ancestor. Example: folder C:\a\b, name P and extension .epj try
        /// C:\a\b\P.epj, then C:\a\P.epj, then C:\P.epj; GetDirectoryName of the root returns null
        /// and ends the loop. If no file is found, the bare file name is returned.
        /// </summary>
        static string BuildPrjFilePathName(string filePath, string prjName, string prjRelativeFilePath, string prjExt)
        {
            // An empty name gives an empty file name rather than the extension alone.
            string prjFilePathName = string.IsNullOrEmpty(prjName) ? string.Empty : prjName + prjExt;

            if (!string.IsNullOrEmpty(prjRelativeFilePath))
            {
                return Path.GetFullPath(Path.Combine(filePath, prjRelativeFilePath, prjFilePathName));
            }

            while (!string.IsNullOrEmpty(filePath))
            {
                string candidatePath = Path.Combine(filePath, prjFilePathName);
                if (File.Exists(candidatePath))
                {
                    return candidatePath;
                }
                filePath = Path.GetDirectoryName(filePath);
            }

            return prjFilePathName;
        }

        /// <summary>
        /// Treats a Bytes field as a NUL-padded name when its quoted text is exactly 256 characters
        /// and contains two adjacent NULs. Returns the first such field that, after NULs are
        /// trimmed from both ends, contains no invalid file-name characters. Example: Site followed
        /// by 252 NULs returns Site. An all-NUL field trims to empty and is returned at once;
        /// GetHpvFileInfo treats that as no name.
        /// </summary>
        static string ExtractPrjName(string dictDump)
        {
            string pattern = "Bytes: \"";

            // Each pass leaves pos just after an opening quote, and ++pos moves one further, so
            // the next IndexOf looks for a later Bytes field.
            for (int pos = 0; pos >= 0; ++pos)
            {
                pos = dictDump.IndexOf(pattern, pos);
                if (pos < 0)
                {
                    break;
                }

                pos += pattern.Length;
                int endPos = dictDump.IndexOf("\"", pos);
                if (endPos < 0)
                {
                    break;
                }

                string prjName = dictDump.Substring(pos, endPos - pos);
                if (endPos - pos != 256 || !prjName.Contains("\0\0"))
                {
                    continue;
                }

                prjName = prjName.Trim('\0');
                if (prjName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                {
                    continue;
                }

                return prjName;
            }


            return string.Empty;
        }

        /// <summary>
        /// Finds a line Int32: 6024 followed by another Int32 line, takes those two lines plus the
        /// next one, and returns the quoted text if that span holds a Bytes field. Example: the
        /// lines Int32: 6024, Int32: 12 and Bytes: "..\prj" give ..\prj. Returns empty when no span
        /// qualifies.
        /// </summary>
        static string ExtractRelativePrjFilePath(string dictDump)
        {
            string recordName = "Int32: 6024\nInt32: ";
            string valName = "Bytes: \"";

            for (int pos = 0; pos >= 0; ++pos)
            {
                pos = dictDump.IndexOf(recordName, pos);
                if (pos < 0)
                {
                    break;
                }

                // The first newline ends the second Int32 line and the next one ends the line
                // after it, so a third line with no trailing newline ends the search.
                int nextPos = dictDump.IndexOf("\n", pos + recordName.Length);
                if (nextPos < 0)
                {
                    break;
                }

                nextPos = dictDump.IndexOf("\n", nextPos + 1);
                if (nextPos < 0)
                {
                    break;
                }

                string record = dictDump.Substring(pos, nextPos - pos);
                int valPos = record.IndexOf(valName);
                if (valPos >= 0)
                {
                    valPos += valName.Length;
                    int valEndPos = record.IndexOf("\"", valPos);
                    if (valEndPos >= 0)
                    {
                        return record.Substring(valPos, valEndPos - valPos);
                    }
                }
            }


            return string.Empty;
        }

        /// <summary>
        /// Writes MagiDwgPrjCheck.csv into the scanned folder, replacing any existing file, with a
        /// header and one comma-separated row per FileInfo. Any exception is reported once in the
        /// current mode and stops the report at that point.
        /// </summary>
        void CreateReport(string filePath, List<FileInfo> fileInfos)
        {
            string reportFilePathName = Path.Combine(filePath, "MagiDwgPrjCheck.csv");
            try
            {
                using (StreamWriter sw = new StreamWriter(reportFilePathName))
                {
                    string sep = ",";
                    sw.WriteLine(string.Join(sep, new string[]{
                                    "Drawing file path name", 
                                    "Project file path name", 
                                    "Status"
                                }));
                    foreach (FileInfo fileInfo in fileInfos)
                    {
                        string prjFilePathName = BuildPrjFilePathName(Path.GetDirectoryName(fileInfo.DwgFilePathName),
                                                                        fileInfo.PrjName, 
                                                                        fileInfo.PrjRelativeFilePath,
                                                                        fileInfo.PrjExt);

                        string statusStr = string.Empty;
                        // Data not found needs both name and relative path empty. With only a
                        // relative path, the resolved path is the folder itself, which File.Exists
                        // rejects, giving File not found.
                        if (string.IsNullOrEmpty(fileInfo.PrjName) && string.IsNullOrEmpty(fileInfo.PrjRelativeFilePath))
                        {
                            statusStr = "Data not found";
                        }
                        else if (!File.Exists(prjFilePathName))
                        {
                            statusStr = "File not found";
                        }
                        else
                        {
                            statusStr = "Ok";
                        }

                        sw.Write(fileInfo.DwgFilePathName + sep);
                        sw.Write(prjFilePathName + sep);
                        sw.Write(statusStr);
                        sw.WriteLine();

                        // isCommandLineMode is fixed to true, so each mapping is echoed to the
                        // editor even in dialog mode.
                        CadUtils.ShowMessage("\n" + fileInfo.DwgFilePathName + " => " + prjFilePathName, true);
                    }
                }
            }
            catch (Exception e)
            {
                CadUtils.ShowMessage("Can't create report file\n" + reportFilePathName + "\n\n" + e.Message, 
                                        (commandLineVer_ != 0));
            }
        }

        /// <summary>
        /// Stops silently when the folder prompt is cancelled, and with a message when the folder
        /// cannot be listed. GetFiles searches only the top directory.
        /// </summary>
        public void Run()
        {
            string folder = AskFolder();
            if (string.IsNullOrEmpty(folder))
            {
                return;
            }

            string[] dwgFilePathNames;
            try
            {
                dwgFilePathNames = Directory.GetFiles(folder, "*.dwg");
            }
            catch (Exception e)
            {
                CadUtils.ShowMessage("Can't read folder\n" + folder + "\n\n" + e.Message,
                                        (commandLineVer_ != 0));
                return;
            }
            List<FileInfo> fileInfos = GetFileInfos(dwgFilePathNames);

            CreateReport(folder, fileInfos);
        }
    }

    /// <summary>
    /// One report row. Every property defaults to an empty string, so a row holding only
    /// DwgFilePathName reads as having no project data.
    /// </summary>
    class FileInfo
    {
        public string DwgFilePathName { get; set; } = string.Empty;
        public string PrjName { get; set; } = string.Empty;
        public string PrjRelativeFilePath { get; set; } = string.Empty;
        public string PrjExt { get; set; } = string.Empty;
    }
}
