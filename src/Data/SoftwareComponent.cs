/*
 * A software component read from XML, grouping files, an optional init runnable, cyclic, event and
 * ISR runnables, and optional drawing data. SetParent passes itself down to each child. That lets
 * the children register in the root lists and find this component through GetSoftwareComponent,
 * where they read Trusted. The drawing helpers create DrawingData on demand and hand hit tests to
 * it.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MelteVia.Src.Data
{
    [System.Serializable()]
    public class SoftwareComponent : Base
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Caption { get; set; }

        /// <summary>
        /// The single source of trust for everything under this component; GenerateTasks uses it to
        /// choose between the trusted and untrusted tasks.
        /// </summary>
        [XmlAttribute]
        public bool Trusted { get; set; }

        /// <summary>
        /// Held as text only; nothing here links it to a SoftwareLayer object.
        /// </summary>
        [XmlAttribute]
        public string SoftwareLayer { get; set; }

        public List<File> Files { get; set; }
        public InitRunnable InitRunnable { get; set; }

        [XmlElement]
        public List<CyclicRunnable> CyclicRunnable { get; set; }

        [XmlElement]
        public List<EventRunnable> EventRunnable { get; set; }

        [XmlElement]
        public List<ISRCat2Runnable> ISRCat2Runnable { get; set; }

        public DrawingData DrawingData { get; set; }

        /// <summary>
        /// Children are wired in this order, which also fixes their order within each root list.
        /// </summary>
        public override void SetParent(Base parent)
        {
            Parent = parent;
            if (Files != null)
            {
                foreach (File fileAggregate in Files)
                {
                    fileAggregate.SetParent(this);
                }
            }
            if (InitRunnable != null)
            {
                InitRunnable.SetParent(this);
            }
            if (CyclicRunnable != null)
            {
                foreach (CyclicRunnable cyclicRunnableAggregate in CyclicRunnable)
                {
                    cyclicRunnableAggregate.SetParent(this);
                }
            }
            if (EventRunnable != null)
            {
                foreach (EventRunnable eventRunnableAggregate in EventRunnable)
                {
                    eventRunnableAggregate.SetParent(this);
                }
            }
            if (ISRCat2Runnable != null)
            {
                foreach (ISRCat2Runnable isrcat2runnableAggregate in ISRCat2Runnable)
                {
                    isrcat2runnableAggregate.SetParent(this);
                }
            }
            if (DrawingData != null)
            {
                DrawingData.SetParent(this);
            }
        }

        /// <summary>
        /// With no drawing data it returns false and a null square; otherwise the first square hit
        /// in list order.
        /// </summary>
        public bool HitTest(int X, int Y, out DrawingSquare square)
        {
            square = null;
            if (this.DrawingData == null)
            {
                return false;
            }

            return this.DrawingData.HitTest(X, Y, out square); 
        }

        /// <summary>
        /// Squares added here, and a DrawingData created here, get their Parent only when SetParent
        /// runs again.
        /// </summary>
        public void AddDrawingSquare(DrawingSquare drawingSquare)
        {
            if (DrawingData == null)
            {
                DrawingData = new DrawingData();
            }
            DrawingData.AddSquare(drawingSquare);
        }


    }
}
