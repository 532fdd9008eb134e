// Stand-in for the Redemption COM library, which wraps MAPI profiles, stores and an Exchange server
// on Windows and cannot run here. It holds only what PST_Restorer calls. A store is kept as an XML
// file whose root <Folder> element is the IPM root folder: messages are <Item .../> elements, copied
// whole, and child folders are <Folder Name="..."> elements.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Redemption
{
    public interface RDOSession
    {
        RDOStores Stores { get; }
        void Logon(object ProfileName, object Password, object ShowDialog, object NewSession, object ParentWindowHandle, object NoMailbox);
        void LogonExchangeMailbox(string User, string ServerName);
        void Logoff();
    }

    public class RDOSessionClass : RDOSession
    {
        public RDOStores Stores { get; } = new RDOStores();

        // There is no profile or server here, so logging on and off does nothing.
        public void Logon(object ProfileName, object Password, object ShowDialog, object NewSession, object ParentWindowHandle, object NoMailbox)
        {
        }

        public void LogonExchangeMailbox(string User, string ServerName)
        {
        }

        public void Logoff()
        {
        }
    }

    public class RDOStores
    {
        public IRDOPstStore AddPSTStore(string Path, object Format, object DisplayName)
        {
            return new RDOPstStore(Path);
        }
    }

    public interface IRDOPstStore
    {
        RDOFolder IPMRootFolder { get; }
        void Save();
        void Remove();
    }

    class RDOPstStore : IRDOPstStore
    {
        private string path;
        private XDocument doc;

        public RDOPstStore(string Path)
        {
            path = Path;
            doc = File.Exists(Path) ? XDocument.Load(Path) : new XDocument(new XElement("Folder"));
            if (doc.Root.Name != "Folder")
                throw new InvalidDataException("Not a store file: " + Path);
            IPMRootFolder = new RDOFolder(doc.Root);
        }

        public RDOFolder IPMRootFolder { get; }

        public void Save()
        {
            doc.Save(path);
        }

        // There is no profile to detach the store from and nothing is written, so a second call is harmless.
        public void Remove()
        {
        }
    }

    public class RDOFolder
    {
        internal XElement Element;

        internal RDOFolder(XElement element)
        {
            Element = element;
        }

        public string Name => (string)Element.Attribute("Name");
        public RDOFolders Folders => new RDOFolders(Element);
        public RDOItems Items => new RDOItems(Element);
    }

    public class RDOFolders : IEnumerable
    {
        private XElement parent;

        internal RDOFolders(XElement Parent)
        {
            parent = Parent;
        }

        // MAPI refuses a second child folder of the same name.
        public RDOFolder Add(string Name, object Type)
        {
            if (this.Cast<RDOFolder>().Any(f => f.Name == Name))
                throw new InvalidOperationException("A folder named " + Name + " already exists.");
            XElement child = new XElement("Folder", new XAttribute("Name", Name));
            parent.Add(child);
            return new RDOFolder(child);
        }

        public IEnumerator GetEnumerator()
        {
            return parent.Elements("Folder").Select(e => new RDOFolder(e)).GetEnumerator();
        }
    }

    public class RDOItems
    {
        private XElement parent;

        internal RDOItems(XElement Parent)
        {
            parent = Parent;
        }

        public int Count => parent.Elements("Item").Count();

        // 1-based, as in Redemption.
        public IRDOMail this[int Index] => new RDOMail(parent.Elements("Item").ElementAt(Index - 1));
    }

    public interface IRDOMail
    {
        void CopyTo(RDOFolder DestFolder);
    }

    class RDOMail : IRDOMail
    {
        private XElement item;

        internal RDOMail(XElement Item)
        {
            item = Item;
        }

        public void CopyTo(RDOFolder DestFolder)
        {
            DestFolder.Element.Add(new XElement(item));
        }
    }
}
