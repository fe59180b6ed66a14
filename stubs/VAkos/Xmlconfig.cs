// Stand-in for VAkos.Xmlconfig (a library no package registry serves): a small settings file
// kept as XML, sections holding keys, each key a text value. A key never set reads as "".
using System;
using System.IO;
using System.Xml;

namespace VAkos
{
    public class Xmlconfig : IDisposable
    {
        private readonly string filename;
        private readonly XmlDocument document = new XmlDocument();

        public Xmlconfig(string filename, bool create)
        {
            this.filename = filename;
            if (File.Exists(filename))
                document.Load(filename);
            else if (!create)
                throw new FileNotFoundException("Finner ikke " + filename, filename);
            if (document.DocumentElement == null)
                document.AppendChild(document.CreateElement("xmlconfig"));
            Settings = new ConfigSetting(document.DocumentElement);
        }

        public ConfigSetting Settings { get; private set; }

        public void Commit()
        {
            document.Save(filename);
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// One element of the file; a child asked for by name is made when it is first read.
    /// </summary>
    public class ConfigSetting
    {
        private readonly XmlElement element;

        internal ConfigSetting(XmlElement element)
        {
            this.element = element;
        }

        public ConfigSetting this[string name]
        {
            get
            {
                XmlElement child = element[name];
                if (child == null)
                    child = (XmlElement)element.AppendChild(element.OwnerDocument.CreateElement(name));
                return new ConfigSetting(child);
            }
        }

        public string Value
        {
            get { return element.InnerText; }
            set { element.InnerText = value ?? string.Empty; }
        }
    }
}
