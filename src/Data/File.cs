/*
 * A named file entry under a software component; it has no children, so SetParent only stores the
 * parent.
 */
using System.Xml.Serialization;

namespace MelteVia.Src.Data
{
    [System.Serializable()]
    public class File : Base
    {
        [XmlAttribute]
        public string Name { get; set; }

        public override void SetParent(Base parent)
        {
            Parent = parent;
        }
    }
}
