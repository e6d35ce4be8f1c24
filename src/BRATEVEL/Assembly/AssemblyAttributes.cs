/*
 * Declares two assembly-level attributes, each storing the one string passed to its constructor in
 * a read-only property.
 */
using System;

namespace BRATEVEL.Assembly
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public class AssemblyPartNumber : Attribute
    {
        public AssemblyPartNumber(string partNumber)
        {
            PartNumber = partNumber;
        }

        public string PartNumber { get; }
    }

    /// <summary>
    /// AllowMultiple keeps its default of false, so an assembly can carry this attribute only once;
    /// the date stays unparsed text.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public class AssemblyAppBuildDate : Attribute
    {
        public AssemblyAppBuildDate(string buildDate)
        {
            BuildDate = buildDate;
        }

        public string BuildDate { get; }
    }
}
