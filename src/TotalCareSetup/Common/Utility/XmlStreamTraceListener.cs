using System.Diagnostics;
using System.IO;

namespace TotalCareSetup.Common.Utility
{
    /// <summary>
    /// Writes trace records as XML into the stream CommonLog opens for the trace file.
    /// </summary>
    public class XmlStreamTraceListener : XmlWriterTraceListener
    {
        public XmlStreamTraceListener(Stream stream, string name)
            : base(stream, name)
        {
        }
    }
}
