using System.IO;
using System.Xml.Linq;

namespace Dk_ExchangeObjects
{
    public class Dk_ExchangeObjects
    {
        // Reads a sync file: <FolderData><DataFullName>C:\b\Inbox.DK_ExchSyncData</DataFullName></FolderData>
        public class FolderData
        {
            private string syncFileFullName;

            // The full name the folder was saved under; the restore names the folder from it.
            public string DataFullName { get; private set; }

            public FolderData(string SyncFileFullName)
            {
                syncFileFullName = SyncFileFullName;
            }

            public void Desrialize()
            {
                XElement root = XElement.Load(syncFileFullName);
                XElement dataFullName = root.Name == "FolderData" ? root.Element("DataFullName") : null;
                if (dataFullName == null)
                    throw new InvalidDataException("Not a sync file: " + syncFileFullName);
                DataFullName = dataFullName.Value;
            }
        }
    }
}
