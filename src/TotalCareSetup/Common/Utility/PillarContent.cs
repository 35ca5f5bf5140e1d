using System;
using System.IO;
using System.Diagnostics;
using System.Xml.XPath;
using System.Xml;
using System.Reflection;

namespace TotalCareSetup.Common.Utility
{
    public class PillarContent : IPillarContent
    {
        #region Private Members

        XPathDocument _xml = null;
        XPathNavigator _nav = null;

        string _rootNode = String.Empty;
        string _pillarRoot = String.Empty;
        string _pillarContentXMLFilePath = String.Empty;

        #endregion
        #region Constructor(s)

        /// <summary>
        /// Initializes a new instance of the <see cref="PillarContent"/> class.
        /// </summary>
        public PillarContent()
        {
            StackFrame[] stacks = new StackTrace().GetFrames();

            for (int n = 1; n < stacks.Length; n++)
            {
                Assembly asm = Assembly.GetAssembly(stacks[n].GetMethod().DeclaringType);
                string contentPath = GetContentForAsm(asm);

                if (contentPath != null)
                {
                    _xml = new XPathDocument(this.PillarContentXmlPath, XmlSpace.Preserve);
                    _nav = _xml.CreateNavigator();
                    break;
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PillarContent"/> class.
        /// </summary>
        /// <param name="type">The type.</param>
        public PillarContent(Type type)
        {
            Assembly asm = Assembly.GetAssembly(type);
            string contentPath = GetContentForAsm(asm);

            if (contentPath != null)
            {
                _xml = new XPathDocument(this.PillarContentXmlPath, XmlSpace.Preserve);
                _nav = _xml.CreateNavigator();
            }
        }

        /// <summary>
        /// Gets the content for asm.
        /// </summary>
        /// <param name="asm">The asm.</param>
        /// <returns></returns>
        private string GetContentForAsm(Assembly asm)
        {
            string assemblyLocation = asm.Location;
         
            string pillarRoot = assemblyLocation.Substring(
                0, assemblyLocation.LastIndexOf(Path.DirectorySeparatorChar) + 1);

            string pillarName = asm.ManifestModule.ScopeName.Replace(".dll", "").Replace(".exe", "");

            //Path to extracted file.
            string xmlDirPath = Utils.LocalizedContentPath(pillarName);

            //ex:- TotalCareSetup.MDMCEE.Content 
            string pillarRootNode = String.Format("TotalCareSetup.{0}.Content",
                                    asm.ManifestModule.ScopeName.Replace(".dll", "").Replace(".exe", ""));

            string pillarContentXMLFilePath = string.Format(@"{0}\{1}.xml", xmlDirPath, pillarRootNode);

            if (File.Exists(pillarContentXMLFilePath))
            {
                _pillarRoot = pillarRoot;
                _rootNode = pillarRootNode;
                _pillarContentXMLFilePath = pillarContentXMLFilePath;
                return pillarContentXMLFilePath;
            }

            return null;
        }

     

        #endregion

        #region Public Properties

        /// <summary>
        /// A new content instance for the calling assembly.
        /// </summary>
        public static PillarContent Current
        {
            get { return new PillarContent(); }
        }

        /// <summary>
        /// Gets value indicating the entry point node for content
        /// </summary>
        /// <value>Entry point node for content</value>
        public String PillarRootNode
        {
            get
            {
                return _rootNode;
            }
        }


        /// <summary>
        /// Gets the Pillar root path.
        /// </summary>
        /// <value>The root.</value>
        public String PillarRoot
        {
            get
            {
                return _pillarRoot;
            }
        }

        /// <summary>
        /// Gets the pillar content XML file path.
        /// </summary>
        /// <value>The pillar content XML file path.</value>
        public String PillarContentXmlPath
        {
            get
            {
                return _pillarContentXMLFilePath;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Formatter to retreive value of a particular resource element
        /// </summary>
        /// <param name="nodeName">Name of the node in the "PillarRootNode" content for which the value is required.</param>
        /// <returns>The value associated with the resource element</returns>
        public String GetNodeValue(String nodeName)
        {
            if (_nav == null)
                return nodeName;

            XPathNavigator n = _nav.SelectSingleNode(string.Format("/{0}/Element[@id='{1}']", _rootNode, nodeName));
            if (n != null)
                return n.Value;

            return nodeName;
        }

        /// <summary>
        /// Enum to Text formatter
        /// </summary>
        /// <param name="enumType">Enumeration type</param>
        /// <param name="value">Value of the enumeration</param>
        /// <returns>Returns text value associated with the enumeration</returns>
        public String EnumFormatter(string enumType, Object value)
        {
            return GetNodeValue(string.Format("{0}.{1}", enumType, value.ToString()));
        }
        /// <summary>
        /// Formatter to retreive value of a particular content resource string
        /// </summary>
        /// <param name="key">ResourceNode Id.</param>
        /// <param name="value">String formatting params</param>
        /// <returns>Returns text value associated with the id</returns>
        public string StringFormatter(String key, Object value)
        {
            try
            {
                return String.Format(GetNodeValue(key), value);
            }
            catch (FormatException)
            {
                //Fallback in case the content string is not formattable.
                return GetNodeValue(key);
            }
        }

        /// <summary>
        /// Formatter to return the value of a particular content resource string
        /// </summary>
        /// <param name="key"></param>
        /// <returns>Returns text value associated with the id</returns>
        public string ContentFormatter(String key)
        {
            return GetNodeValue(key);
        }
        #endregion
    }

}
