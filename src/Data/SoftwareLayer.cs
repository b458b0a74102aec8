/*
 * A named layer that may carry drawing data. SetParent links the drawing data to the layer.
 * HitTest returns false with a null square when there is no drawing data, and otherwise the first
 * square whose rectangle contains the point.
 */
using System.Xml.Serialization;

namespace MelteVia.Src.Data
{
    [System.Serializable()]
    public class SoftwareLayer : Base
    {
        [XmlAttribute]
        public string Name { get; set; }

        public DrawingData DrawingData { get; set; }

        public override void SetParent(Base parent)
        {
            Parent = parent;
            if (DrawingData != null)
            {
                DrawingData.SetParent(this);
            }
        }

        public bool HitTest(int X, int Y, out DrawingSquare drawingSquare)
        {
            drawingSquare = null;
            if (this.DrawingData == null)
            {
                return false;
            }

            return this.DrawingData.HitTest(X, Y, out drawingSquare);
        }
    }
}
