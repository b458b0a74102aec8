/*
 * A file path entry held at the root; it has no children, so SetParent only records the parent.
 */
using System.Xml.Serialization;

namespace MelteVia.Src.Data
{
    [System.Serializable()]
    public class RteCfgInclude : Base
    {
        [XmlAttribute]
        public string FilePath { get; set; }

        public override void SetParent(Base parent)
        {
            Parent = parent;
        }
    }
}
