/*
 * Abstract node of the deserialized configuration tree. Each subclass stores its parent in
 * SetParent, and GetRoot and GetSoftwareComponent climb those Parent links, one level per
 * recursive call, until they reach an ancestor of the wanted type.
 */
using System.Xml.Serialization;
using MelteVia.Src;

namespace MelteVia.Src.Data
{
    [System.Serializable()]
    public abstract class Base
    {
        [XmlIgnore]
        public Base Parent { get; protected set; }
        /// <summary>
        /// Implementations store the parent and then wire their own children, so one call on the
        /// root links the whole tree.
        /// </summary>
        public abstract void SetParent(Base Parent);


        public MelteViaXml GetRoot()
        {
            if (Parent is MelteViaXml)
            {
                return (MelteViaXml) Parent;
            }

            return Parent.GetRoot();
        }

        public SoftwareComponent GetSoftwareComponent()
        {
            if (Parent is SoftwareComponent)
            {
                return (SoftwareComponent) Parent;
            }
            return Parent.GetSoftwareComponent();
        }
    }
}
