/*
 * Contract for pillar content: root names, the content XML path, node values looked up by name,
 * and keyed formatting of enums, values and content.
 */
namespace TotalCareSetup.Common.Utility
{
    public interface IPillarContent
    {
        string PillarRoot { get; }        
		string PillarRootNode { get; }
        string PillarContentXmlPath { get; }
        string GetNodeValue(string nodeName);
        string EnumFormatter(string enumType, object value);
        string StringFormatter(string key, object value);
        string ContentFormatter(string key);
    }
}
