/*
 * Root of the configuration tree and the entry point for loading and saving it as XML.
 * LoadFromFile deserializes the file and fills the eight Tasks from each component's runnables. It
 * then wires parent links with SetParent, which also populates the flat runnable and port lists,
 * and finally runs the Checker. The XmlIgnore lists are indexes rebuilt on load rather than stored
 * in the file; lookups such as SenderPort.IsReadByOtherTask search them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using MelteVia.Src;
using MelteVia.Src.Exceptions;

namespace MelteVia.Src.Data
{
    [Serializable()]
    public class MelteViaXml : Base
    {
        public List<RteCfgInclude> RteCfgIncludes { get; set; }

        public List<SoftwareLayer> SoftwareLayers { get; set; }

        /// <summary>
        /// One task for each combination of trusted or untrusted with HH, HL, LH or LL; there is no
        /// INT task. GenerateTasks sorts runnables into these.
        /// </summary>
        [XmlIgnore]
        public List<Task> Tasks { get; private set; } = new List<Task>()
            {
                new Task() { Trusted = true, Priority = Priority.HH },
                new Task() { Trusted = true, Priority = Priority.HL },
                new Task() { Trusted = true, Priority = Priority.LH },
                new Task() { Trusted = true, Priority = Priority.LL },
                new Task() { Trusted = false, Priority = Priority.HH },
                new Task() { Trusted = false, Priority = Priority.HL },
                new Task() { Trusted = false, Priority = Priority.LH },
                new Task() { Trusted = false, Priority = Priority.LL },
            };

        /// <summary>
        /// These lists start empty and are filled only as each node's SetParent runs; a second
        /// SetParent pass appends every item again.
        /// </summary>
        [XmlIgnore]
        public List<CyclicRunnable> CyclicRunnables { get; set; } =  new List<CyclicRunnable>();

        [XmlIgnore]
        public List<EventRunnable> EventRunnables { get; set; } = new List<EventRunnable>();

        [XmlIgnore]
        public List<InitRunnable> InitRunnables { get; set; } = new List<InitRunnable>();

        [XmlIgnore]
        public List<ReceiverPort> ReceiverPorts { get; set; } = new List<ReceiverPort>();

        [XmlIgnore]
        public List<SenderPort> SenderPorts { get; set; } = new List<SenderPort>();

        [XmlIgnore]
        public List<ISRCat2Runnable> ISRCat2Runnables { get; set; } = new List<ISRCat2Runnable>();

        public List<SoftwareComponent> SoftwareComponents { get; set; }

        /// <summary>
        /// Returns null when the file cannot be opened or parsed, after reporting the error. When
        /// the exception carries an inner exception with a message, that message is added as well.
        /// </summary>
        public static MelteViaXml LoadFromFile(string filePath)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(MelteViaXml));

            MelteViaXml rteGeneratorXml = null;

            XmlReader reader = null;
            try
            {
                reader = XmlReader.Create(filePath);

                rteGeneratorXml = (MelteViaXml) xmlSerializer.Deserialize(reader);
            }
            catch (Exception ex)
            {
                if (ex.InnerException != null && ex.InnerException.Message != null)
                {
                    ErrorHandler.AddError(ErrorNumber.XML_INPUT_FILE_ERROR_2, ex.Message, ex.InnerException.Message);
                }
                else
                {
                    ErrorHandler.AddError(ErrorNumber.XML_INPUT_FILE_ERROR_1, ex.Message);
                }
            }
            finally
            {
                // Closing in finally releases the file whether deserialization succeeded or not.
                if (reader != null)
                {
                    reader.Close();
                }
            }

            // Order matters. GenerateTasks reads only the component tree, so it can run before
            // wiring. SetParent(null) builds the flat lists that the Checker reads, so DoAllChecks
            // must come after it. The Checker only keeps a reference, so creating it before
            // SetParent does not change what it sees.
            if (rteGeneratorXml != null)
            {
                rteGeneratorXml.GenerateTasks();

                Checker checker = new Checker(rteGeneratorXml);
                // The root has no parent, hence null.
                rteGeneratorXml.SetParent(null);
                checker.DoAllChecks();
            }

            return rteGeneratorXml;

        }

        /// <summary>
        /// Only serialized members are written; Tasks and the flat lists are XmlIgnore and are
        /// rebuilt on the next load. No XML declaration is written and the output is indented. An
        /// existing file at the path is replaced.
        /// </summary>
        public void SaveToFile(string filePath)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof (MelteViaXml));

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.OmitXmlDeclaration = true;
            settings.Indent = true;

            using (XmlWriter writer = XmlWriter.Create(filePath, settings))
            {
                xmlSerializer.Serialize(writer, this);
            }
        }

        /// <summary>
        /// Does not assign Parent, so the root's Parent stays null. Includes and layers are wired
        /// first, then components, whose runnables and ports register in this object's lists.
        /// </summary>
        public override void SetParent(Base parent)
        {
            if (RteCfgIncludes != null)
            {
                foreach (RteCfgInclude rteCfgIncludeAggregate in RteCfgIncludes)
                {
                    rteCfgIncludeAggregate.SetParent(this);
                }
            }
            if (SoftwareLayers != null)
            {
                foreach (SoftwareLayer softwareLayerAggregate in SoftwareLayers)
                {
                    softwareLayerAggregate.SetParent(this);
                }
            }
            if (SoftwareComponents != null)
            {
                foreach (SoftwareComponent softwareComponentAggregate in SoftwareComponents)
                {
                    softwareComponentAggregate.SetParent(this);
                }
            }
        }


        /// <summary>
        /// Uses each runnable's Priority and its component's Trusted flag directly, without parent
        /// links. Init and ISR runnables are not placed in tasks. Calling it twice adds every name
        /// twice.
        /// </summary>
        public void GenerateTasks()
        {
            if (SoftwareComponents != null)
            {
                foreach (SoftwareComponent softwareComponent in SoftwareComponents)
                {
                    if (softwareComponent.CyclicRunnable != null)
                    {
                        foreach (CyclicRunnable cyclicRunnable in softwareComponent.CyclicRunnable)
                        {
                            AddRunnable(cyclicRunnable.Name, cyclicRunnable.Priority, softwareComponent.Trusted, cyclicRunnable.MinStackSize);
                        }
                    }
                    if (softwareComponent.EventRunnable != null)
                    {
                        foreach (EventRunnable eventRunnable in softwareComponent.EventRunnable)
                        {
                            AddRunnable(eventRunnable.Name, eventRunnable.Priority, softwareComponent.Trusted, eventRunnable.MinStackSize);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Picks the task whose priority and trust both match. StackSize grows to the largest
        /// minimum requested, e.g. runnables needing 512 and 1024 leave StackSize at 1024.
        /// </summary>
        void AddRunnable(string name, Priority priority, bool trusted, uint minStackSize)
        {
            Task found = null;
            foreach (Task task in Tasks)
            {
                if (task.Priority == priority && task.Trusted == trusted)
                {
                    found = task;
                }
            }

            found.RunnableNames.Add(name);
            found.StackSize = Math.Max(found.StackSize, minStackSize);
        }
    }
}
