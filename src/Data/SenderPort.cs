/*
 * A port that writes named data, with derived properties describing who reads it. Each query scans
 * the root's flat ReceiverPorts or EventRunnables list by matching Name, so the answers are
 * complete only after the whole tree's SetParent has run. Priority and trust come from the owning
 * runnable and component, so a sender can be compared with each receiver's task.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MelteVia.Src.Data
{
    [System.Serializable()]
    public class SenderPort : Base
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Type { get; set; }

        [XmlAttribute]
        public bool PrimitiveType { get; set; }

        [XmlIgnore]
        public bool Trusted
        {
            get { return GetSoftwareComponent().Trusted; }
        }


        /// <summary>
        /// Resolved like ReceiverPort.Priority; a parent that is not one of the three runnable
        /// kinds throws NotSupportedException.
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
        /// True when some receiver with the same name sits in a different task, meaning it differs
        /// in priority or in trust. For example, a sender in trusted HH with a receiver in
        /// untrusted HH counts.
        /// </summary>
        [XmlIgnore]
        public bool IsReadByOtherTask
        {
            get
            {
                foreach (ReceiverPort recieverport in GetRoot().ReceiverPorts)
                {
                    if (recieverport.Name == Name && (recieverport.Priority != Priority || recieverport.Trusted != Trusted))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// True when any receiver with the same name is owned by an ISR runnable.
        /// </summary>
        [XmlIgnore]
        public bool IsReadByISR
        {
            get
            {
                foreach (ReceiverPort recieverport in GetRoot().ReceiverPorts)
                {
                    if (recieverport.Name == Name && recieverport.Parent is ISRCat2Runnable)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        [XmlIgnore]
        public bool IsWrittenByISR
        {
            get
            {
                return Parent is ISRCat2Runnable;
            }
        }

        /// <summary>
        /// Starts at 255 and keeps the smallest IrqPriority among the owning ISR and the ISRs
        /// owning same-named receivers. A writer ISR at 7 and a reader ISR at 3 give 3. The result
        /// 255 means no ISR is involved, or an ISR set to 255.
        /// </summary>
        [XmlIgnore]
        public uint HighestReadOrWriteIrqPriority
        {
            get
            {
                uint highestOrigIrqprio = 255;
                ISRCat2Runnable isr = Parent as ISRCat2Runnable;
                   if (isr != null)
                   {
                       highestOrigIrqprio = Math.Min(isr.IrqPriority, highestOrigIrqprio);
                   }
                foreach (ReceiverPort receiverPort in GetRoot().ReceiverPorts)
                {
                    if (receiverPort.Name == Name)
                    {
                        ISRCat2Runnable isr2 = receiverPort.Parent as ISRCat2Runnable;
                        if (isr2 != null)
                        {
                            highestOrigIrqprio = Math.Min(isr2.IrqPriority, highestOrigIrqprio);
                        }
                    }
                }
                return highestOrigIrqprio;
            }
        }

        /// <summary>
        /// Builds a new list on each call, holding the event runnables whose TriggerPort equals
        /// this Name in root-list order; it is empty when none match.
        /// </summary>
        [XmlIgnore]
        public List<EventRunnable> EventRunnablesThatAreTriggered
        {
            get
            {
                List<EventRunnable> ret = new List<EventRunnable>();

                foreach (EventRunnable eventRunnable in GetRoot().EventRunnables)
                {
                    if (eventRunnable.TriggerPort == Name)
                    {
                        ret.Add(eventRunnable);
                    }
                }
                return ret;
            }
        }

        /// <summary>
        /// Registering here lets Checker find this sender when it matches receivers by name.
        /// </summary>
        public override void SetParent(Base parent)
        {
            Parent = parent;
            GetRoot().SenderPorts.Add(this);
        }

        
    }
}
