/*
 * A port that reads data by name. SetParent registers it in the root's ReceiverPorts list, and
 * Checker later pairs it with a sender of the same name.
 */
using System;
using System.Xml.Serialization;
using MelteVia.Src;

namespace MelteVia.Src.Data
{
    [Serializable()]
    public class ReceiverPort : Base
    {
        [XmlAttribute]
        public string Name { get; set; }

        /// <summary>
        /// Taken from the owning runnable, or INT under an ISR. Any other parent, including none,
        /// throws NotSupportedException.
        /// </summary>
        [XmlIgnore]
        public Priority Priority
        {
            get
            {
                if (Parent is CyclicRunnable)
                {
                    return ((CyclicRunnable)Parent).Priority;
                }
                else if (Parent is EventRunnable)
                {
                    return ((EventRunnable)Parent).Priority;
                }
                else if (Parent is ISRCat2Runnable)
                {
                    return Priority.INT;
                }
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Trust follows the component that owns the runnable owning this port.
        /// </summary>
        [XmlIgnore]
        public bool Trusted
        {
            get { return GetSoftwareComponent().Trusted; }
        }


        public override void SetParent(Base parent)
        {
            Parent = parent;
            GetRoot().ReceiverPorts.Add(this);
        }
    }
}
