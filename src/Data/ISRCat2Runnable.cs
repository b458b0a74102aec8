/*
 * An interrupt-level runnable with ports but no name. SetParent registers it in the root's
 * ISRCat2Runnables list and parents its ports. Ports under it report Priority.INT.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MelteVia.Src.Data
{
    [System.Serializable()]
    public class ISRCat2Runnable : Base
    {
        [XmlElement] public List<ReceiverPort> ReceiverPort { get; set; }

        [XmlElement] public List<SenderPort> SenderPort { get; set; }

        /// <summary>
        /// SenderPort.HighestReadOrWriteIrqPriority keeps the smallest of these values among the
        /// ISRs involved.
        /// </summary>
        [XmlAttribute] public uint IrqPriority { get; set; }

        public override void SetParent(Base parent)
        {
            Parent = parent;
            GetRoot().ISRCat2Runnables.Add(this);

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
