/*
 * Rebuilds one PST file from a directory tree of exported folder data through the Redemption
 * library. RestorePST logs a session on, recreates Recovered.pst and passes its root folder to a
 * recursive walk. The walk mounts each directory's data files as temporary PST stores and copies
 * their root items into a folder named from the directory's sync file. It then restores
 * subdirectories beneath that folder and appends progress and errors to a Unicode log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Redemption;
using Microsoft.Win32;
using System.IO;
using System.Reflection;

namespace PST_RestorerLogic
{
    public class PST_Restorer
    {
        /// <summary>
        /// Relative path, so the output lands in the process's current directory; any existing file
        /// there is deleted before each run.
        /// </summary>
        private string destPSTFile = "Recovered.pst";
        private string sourcePath = string.Empty;
        private bool ClearDeletedMessaged = false;

        private string TempFolder = @".\TEMP";
        private string pst_Ext = ".DK_ExchData";
        /// <summary>
        /// Shared with the recursive walk, which saves it after each file is copied, so it must be
        /// set before that walk starts.
        /// </summary>
        private IRDOPstStore TargetpstStore = null;

        public PST_Restorer(
            string SourcePath,
            bool clearDeletedMsgs            
            )
        {
            sourcePath = SourcePath;
            ClearDeletedMessaged = clearDeletedMsgs;            
        }

        public void RestorePST()
        {
            try
            {
                if (Directory.Exists(TempFolder))
                    Directory.Delete(TempFolder, true);
            }
            catch { }

            RDOSession TargetSession = new RDOSessionClass();

            bool LoggedIn = true;
            try
            {
                // Missing.Value fills each optional COM argument; if the default logon throws, the
                // code falls back to an Exchange mailbox logon on this machine.
                TargetSession.Logon(Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);
            }
            catch
            {
                LoggedIn = false;
            }

            if (!LoggedIn)
                TargetSession.LogonExchangeMailbox("administrator", Environment.MachineName);          

            if (File.Exists(destPSTFile))
                File.Delete(destPSTFile);

            TargetpstStore = TargetSession.Stores.AddPSTStore(destPSTFile, Missing.Value, Missing.Value);
            RecursiveRestoreFoldersToPst(sourcePath, TargetpstStore.IPMRootFolder, TargetSession);
            
            TargetpstStore.Save();
            TargetpstStore.Remove();

            TargetSession.Logoff();
        }


        private void RecursiveRestoreFoldersToPst(
            string sourcePath, 
            RDOFolder root,   // this is the parent folder
            RDOSession curSession)
        {
            
            DirectoryInfo di = new DirectoryInfo(sourcePath);
            RDOFolder destFolder = null;
            IRDOPstStore tmpPST = null;

            try
            {
                // Each data file in this directory is treated as one source folder; if there are
                // several, each is copied into its own destination folder.
                FileInfo[] fis = di.GetFiles("*" + this.pst_Ext);
                foreach (FileInfo fi in fis)
                {
                    WriteToLog("Working on file : " + fi.FullName);
                    
                    // read whereis this folder -> where should it be copiedd to later.
                    tmpPST = curSession.Stores.AddPSTStore(fi.FullName, Missing.Value, Missing.Value);

                    FileInfo[] syncFileInfos = di.GetFiles("*.DK_ExchSyncData");
                    // Only the first sync file in the directory is read, for every data file; with
                    // none, indexing throws and the outer catch logs and abandons this directory.
                    Dk_ExchangeObjects.Dk_ExchangeObjects.FolderData fd = new Dk_ExchangeObjects.Dk_ExchangeObjects.FolderData(syncFileInfos[0].FullName);
                    fd.Desrialize();

                    string DataFileName = fd.DataFullName;
                    // Keeps the text after the last backslash and drops the sync extension, e.g.
                    // C:\exp\Inbox.DK_ExchSyncData becomes Inbox.
                    DataFileName = DataFileName.Substring(
                        DataFileName.LastIndexOf('\\') + 1).Replace(".DK_ExchSyncData", "");

                    // -- NAME COLLISION!
                    try
                    {
                        // If a folder with this name already exists, Add throws and the catch
                        // below reuses the existing folder instead.
                        destFolder = root.Folders.Add(DataFileName, Missing.Value);
                    }
                    catch (Exception ex)
                    {
                        WriteToLog(ex.Message);
                        WriteToLog("Error in adding new folder name, will try to get exisitng...");

                        // get any existing folders with this name.
                        foreach (RDOFolder foundFolder in root.Folders)
                        {
                            if (foundFolder.Name == DataFileName)
                            {
                                destFolder = foundFolder;
                                break;
                            }
                        }

                        if (destFolder == null)
                            throw new Exception("Error getting exising folder : " + DataFileName);

                        WriteToLog("Success getting from exising folders! : " + DataFileName);
                    }

                    // Counts from 1 to Count inclusive, treating the item collection as one-based.
                    for (int itemCount = 1; itemCount <= tmpPST.IPMRootFolder.Items.Count; itemCount++)
                    {
                        tmpPST.IPMRootFolder.Items[itemCount].CopyTo(destFolder);
                    }
                    TargetpstStore.Save();

                    // release strsore if in use.
                    tmpPST.Remove();
                    tmpPST = null;
                } // end : for each file (which we assume is a folder)

                // Subdirectories nest under the destination folder of the last data file processed
                // here, or directly under the parent when this directory had none.
                DirectoryInfo[] subFolders = di.GetDirectories();

                foreach (var subFld in subFolders)
                {                    
                    // Errors are caught per subdirectory so one failing branch is logged and its
                    // siblings are still restored.
                    try
                    {
                        if (destFolder == null)
                            RecursiveRestoreFoldersToPst(subFld.FullName, root, curSession);
                        else
                            RecursiveRestoreFoldersToPst(subFld.FullName, destFolder, curSession);
                        
                    }
                    catch (Exception ex)
                    {
                        WriteToLog("Error Restoring Sub Folder: " + sourcePath);
                        WriteToLog(ex.Message);
                        if (tmpPST != null)
                            tmpPST.Remove();
                    }
                }

            }
            catch (Exception ex2)
            {
                WriteToLog("Error Restoring : " + sourcePath);
                WriteToLog(ex2.Message);
                if (tmpPST != null)
                    tmpPST.Remove();
            }
        }

        private static void WriteToLog(string msg)
        {
            try
            {
                // Opens, appends and closes the log for every message; any write error is
                // swallowed so logging never interrupts the restore.
                using (StreamWriter sw = new StreamWriter("PST_Restorer.txt", true, System.Text.Encoding.Unicode))
                {
                    sw.WriteLine(msg);
                }
            }
            catch
            { }
        }
    }
}
