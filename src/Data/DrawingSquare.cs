/*
 * One cell of a drawn shape. X and Y are grid coordinates saved as XML attributes. Rectangle is
 * the on-screen area HitTest checks; it is not serialized, so after loading it keeps its default
 * until assigned.
 */
using System.Drawing;
using System.Xml.Serialization;

namespace MelteVia.Src.Data
{
    [System.Serializable()]
    public class DrawingSquare : Base
    {
        [XmlAttribute]
        public int X { get; set; }

        [XmlAttribute]
        public int Y { get; set; }

        [XmlIgnore]
        public Rectangle Rectangle { get; set; }

        public override void SetParent(Base parent)
        {
            Parent = parent;
        }

        /// <summary>
        /// All four edges are inclusive, so with Rectangle (10,10,5,5) both 10 and 15 hit. The
        /// parameters shadow the X and Y properties, hence the explicit this.Rectangle.
        /// </summary>
        public bool HitTest(int X, int Y)
        {
            if (X >= this.Rectangle.X)
            {
                if (X <= this.Rectangle.Right)
                {
                    if (Y >= this.Rectangle.Top)
                    {
                        if (Y <= this.Rectangle.Bottom)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }
}
