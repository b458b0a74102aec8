/*
 * A periodically run unit of a software component, read from XML attributes and child port
 * elements. SetParent registers it in the root's CyclicRunnables list and then parents its
 * receiver and sender ports, which register themselves in turn. Trusted is not stored but read
 * from the owning component.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using MelteVia.Src;

namespace MelteVia.Src.Data
{
    [System.Serializable()]
    public class CyclicRunnable : Base
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public Priority Priority { get; set; }
        
        [XmlAttribute]
        public uint MinStackSize { get; set; }

        [XmlAttribute]
        public uint CycleTime { get; set; }

        /// <summary>
        /// Checker requires this to be less than CycleTime.
        /// </summary>
        [XmlAttribute]
        public uint Offset { get; set; }

        [XmlElement]
        public List<ReceiverPort> ReceiverPort { get; set; }

        [XmlElement]
        public List<SenderPort> SenderPort { get; set; }

        [XmlIgnore]
        public bool Trusted
        {
            get { return GetSoftwareComponent().Trusted; }
        }

        /// <summary>
        /// Parent must be assigned before GetRoot, which climbs from Parent. Each call appends to
        /// the root list again, so calling it twice lists the runnable twice.
        /// </summary>
        public override void SetParent(Base parent)
        {
            Parent = parent;
            GetRoot().CyclicRunnables.Add(this);
            if (ReceiverPort != null)
            {
                foreach (ReceiverPort receiverPortAggregate in ReceiverPort)
                {
                    receiverPortAggregate.SetParent(this);
                }
            }
            if (SenderPort != null)
            {
                foreach (SenderPort senderPortAggregate in SenderPort)
                {
                    senderPortAggregate.SetParent(this);
                }
            }
        }
    }
}
