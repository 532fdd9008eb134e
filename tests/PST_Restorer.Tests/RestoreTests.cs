/*
 * Builds backup trees in a temporary folder for each test, runs PST_Restorer on them and reads
 * Recovered.pst back as XML to check folder names, nesting and item counts. WriteFolder gives each
 * folder a data file of Item elements and a sync file that names it. One test deletes a sync file
 * and then checks the log PST_Restorer.txt.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace PST_RestorerLogic.Tests
{
    // The restore writes Recovered.pst and PST_Restorer.txt into the current folder, so each test
    // runs in a temporary folder of its own.
    public class RestoreTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor, so this captures the current folder
        /// before the constructor changes it.
        /// </summary>
        private string oldFolder = Directory.GetCurrentDirectory();
        private string workFolder = Directory.CreateTempSubdirectory().FullName;
        private string backup;

        public RestoreTests()
        {
            Directory.SetCurrentDirectory(workFolder);
            backup = Path.Combine(workFolder, "backup");
        }

        public void Dispose()
        {
            // Leaves the temporary folder before the recursive delete removes it along with the
            // backup and the outputs.
            Directory.SetCurrentDirectory(oldFolder);
            Directory.Delete(workFolder, true);
        }

        // The files on disk share one name, so the restored name can only come from the sync file.
        private static string WriteFolder(string dir, string name, int messages)
        {
            Directory.CreateDirectory(dir);
            // Subjects are the folder name plus a 1-based index, so the single message in Projects
            // has the subject Projects1.
            new XElement("Folder", Enumerable.Range(1, messages).Select(i => new XElement("Item", new XAttribute("Subject", name + i))))
                .Save(Path.Combine(dir, "folder.DK_ExchData"));
            new XElement("FolderData", new XElement("DataFullName", @"C:\b\" + name + ".DK_ExchSyncData"))
                .Save(Path.Combine(dir, "folder.DK_ExchSyncData"));
            return dir;
        }

        [Fact]
        public void RestorePST_NestsSubFoldersAndMergesSameNamedFolders()
        {
            WriteFolder(Path.Combine(backup, "Inbox"), "Inbox", 2);
            WriteFolder(Path.Combine(backup, "Inbox", "Projects"), "Projects", 1);
            // Other has no files of its own, and its Inbox must merge into the first Inbox instead
            // of adding a second folder.
            WriteFolder(Path.Combine(backup, "Other", "Inbox"), "Inbox", 1);

            new PST_Restorer(backup, false).RestorePST();

            XElement inbox = Assert.Single(XElement.Load("Recovered.pst").Elements("Folder"));
            Assert.Equal("Inbox", (string)inbox.Attribute("Name"));
            // Two messages from Inbox plus one from Other\Inbox give 3.
            Assert.Equal(3, inbox.Elements("Item").Count());
            XElement projects = Assert.Single(inbox.Elements("Folder"));
            Assert.Equal("Projects", (string)projects.Attribute("Name"));
            Assert.Equal("Projects1", (string)Assert.Single(projects.Elements("Item")).Attribute("Subject"));
        }

        [Fact]
        public void RestorePST_LogsAFolderWithoutSyncFileAndRestoresTheRest()
        {
            WriteFolder(Path.Combine(backup, "Inbox"), "Inbox", 1);
            string drafts = WriteFolder(Path.Combine(backup, "Drafts"), "Drafts", 1);
            // Without its sync file Drafts has no name to restore under, and the test requires it
            // to be logged while Inbox is still restored.
            File.Delete(Path.Combine(drafts, "folder.DK_ExchSyncData"));

            new PST_Restorer(backup, false).RestorePST();

            XElement inbox = Assert.Single(XElement.Load("Recovered.pst").Elements("Folder"));
            Assert.Equal("Inbox", (string)inbox.Attribute("Name"));
            Assert.Single(inbox.Elements("Item"));
            Assert.Contains("Error Restoring : " + drafts, File.ReadAllText("PST_Restorer.txt"));
        }
    }
}
