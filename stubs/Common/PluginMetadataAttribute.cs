// Stand-in for the POS host's assembly: the MEF metadata the host reads from each plug-in export.
namespace Common
{
    using System;
    using System.ComponentModel.Composition;

    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class PluginMetadataAttribute : Attribute
    {
        public PluginMetadataAttribute(string name, string version, string author, string description)
        {
            Name        = name;
            Version     = version;
            Author      = author;
            Description = description;
        }

        public string Name { get; private set; }
        public string Version { get; private set; }
        public string Author { get; private set; }
        public string Description { get; private set; }
    }
}
