/*
 * Defines the XML document written for usage data through XmlSerializer: a payload root holding
 * one session-tracking-info element (appName plus attribute children) followed by element entries,
 * each with name, type and sequence-id attributes and its own attribute children. Every class
 * keeps a lazily created list and exposes it as an array property, because the serializer reads
 * and writes the array; a null list yields a null array, so no child elements are written.
 * Parameterless constructors serve the serializer, the others build a log in code.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace TotalCareSetup.Common.Utility
{
    [XmlRoot("payload")]
    public class CeeLog
    {
        /// <summary>
        /// Stays null until the appName constructor or createSessionElement runs; until then
        /// addSessionAttribute drops attributes without error.
        /// </summary>
        private SessionInfo m_sessionInfo = null;
        private List<Element> m_elementList = null;

        public CeeLog()
        {

        }

        public CeeLog( string appName )
        {
            m_sessionInfo = new SessionInfo(appName);
        }

        /// <summary>
        /// Replaces any existing session info, discarding the attributes already added.
        /// </summary>
        public void createSessionElement( string appName )
        {
            m_sessionInfo = new SessionInfo(appName);
        }

        public void addSessionAttribute( string name, string value )
        {
            if ( m_sessionInfo != null )
            {
                AttributeElement att = new AttributeElement(name, value);
                m_sessionInfo.addAttribute(att);
            }
        }

        /// <summary>
        /// Appends, so repeated calls accumulate; a null array makes List.AddRange throw
        /// ArgumentNullException.
        /// </summary>
        public void addElements( Element[] elements )
        {
            if (m_elementList == null)
            {
                m_elementList = new List<Element>();
            }
            m_elementList.AddRange(elements);
        }


        [XmlElement("session-tracking-info")]
        public SessionInfo SessionInfo
        {
            get { return m_sessionInfo; }
            set
            {
                m_sessionInfo = value;
            }
        }

        [XmlElement("element")]
        public Element[] Elements
        {
            get
            {
                if (m_elementList != null)
                {
                    // Returns a copy, so changing the returned array does not change the log; new
                    // elements go through addElements.
                    return m_elementList.ToArray();
                }
                else
                {
                    return null;
                }
            }
            set
            {
                // Assigning null leaves the current elements in place; any other array replaces
                // them entirely.
                if (value == null) return;
                if (m_elementList != null)
                {
                    m_elementList.Clear();
                }
                else
                {
                    m_elementList = new List<Element>();
                }
                foreach (Element element in value)
                {
                    m_elementList.Add(element);
                }
            }
        }
    }
    
    /// <summary>
    /// Session-wide name/value pairs plus the application name, written as the
    /// session-tracking-info element.
    /// </summary>
    public class SessionInfo
    {
        private string m_appName = null;
        private List<AttributeElement> m_attList = null; 
        
        public SessionInfo()
        {

        }
        
        public SessionInfo( string appName )
        {
            m_appName = appName;
        }
        
        /// <summary>
        /// Attributes keep insertion order, which is the order they are serialized in.
        /// </summary>
        public void addAttribute( AttributeElement att )
        {
            if (m_attList == null )
            {
                m_attList = new List<AttributeElement>();
            }
            m_attList.Add(att);
        }

        [XmlAttribute("appName")]
        public string AppName
        {
            get { return m_appName; }
            set { m_appName = value; }
        }

        [XmlElement("attribute")]
        public AttributeElement[] Attributes
        {
            get
            {
                if (m_attList != null)
                {
                    return m_attList.ToArray();
                }
                else
                {
                    return null;
                }
            }
            set
            {
                if (value == null) return;
                if (m_attList != null)
                {
                    m_attList.Clear();
                }
                else
                {
                    m_attList = new List<AttributeElement>();
                }
                foreach (AttributeElement att in value)
                {
                    m_attList.Add(att);
                }
            }
        }          
    }
        
    /// <summary>
    /// One usage event; its sequence-id comes from the buffer's counter and is 0 when created
    /// through the parameterless constructor.
    /// </summary>
    public class Element
    {
        private string m_name = null;
        private string m_type = null;
        private int m_sequence = 0;
        private List<AttributeElement> m_attList = null;

        public Element()
        {

        }

        public Element( string name, string type, int sequence)
        {
            m_name = name;
            m_type = type;
            m_sequence = sequence;
        }

        public void addAtt( AttributeElement att )
        {
            if (m_attList == null )
            {
                m_attList = new List<AttributeElement>();
            }
            m_attList.Add(att);
        }

        [XmlAttribute("name")]
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        [XmlAttribute("type")]
        public string Type
        {
            get { return m_type; }
            set { m_type = value; }
        }
        
        [XmlAttribute("sequence-id")]
        public int Sequence
        {
            get { return m_sequence; }
            set { m_sequence = value; }
        }

        [XmlElement("attribute")]
        public AttributeElement[] Attributes
        {
            get
            {
                if (m_attList != null)
                {
                    return m_attList.ToArray();
                }
                else
                {
                    return null;
                }
            }
            set
            {
                // Null is ignored; anything else replaces the list.
                if (value == null) return;
                if (m_attList != null)
                {
                    m_attList.Clear();
                }
                else
                {
                    m_attList = new List<AttributeElement>();
                }
                foreach (AttributeElement att in value)
                {
                    m_attList.Add(att);
                }                
            }
        }
    }
    
    /// <summary>
    /// A name/value pair written as two XML attributes; a null string produces no attribute.
    /// CeeElementBuffer turns nulls into empty strings, while addSessionAttribute passes them
    /// through.
    /// </summary>
    public class AttributeElement
    {
        private string m_name = null;
        private string m_value = null;
        
        public AttributeElement()
        {

        }
        
        public AttributeElement( string name, string value )
        {
            m_name = name;
            m_value = value;
        }

        [XmlAttribute("name")]
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        [XmlAttribute("value")]
        public string Value
        {
            get { return m_value; }
            set { m_value = value; }
        }
    }
}
