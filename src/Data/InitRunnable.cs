/*
 * A component's named one-off runnable. SetParent only registers it in the root's InitRunnables
 * list, and IsTrusted reads trust from the owning component.
 */
using System.Xml.Serialization;

namespace MelteVia.Src.Data
{
    [System.Serializable()]
    public class InitRunnable : Base
    {
        [XmlAttribute] public string Name { get; set; }

        [XmlIgnore]
        public bool IsTrusted
        {
            get { return GetSoftwareComponent().Trusted; }
        }

        public override void SetParent(Base parent)
        {
            Parent = parent;
            GetRoot().InitRunnables.Add(this);
        }
    }
}
