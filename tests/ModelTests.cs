/*
 * Checks the data model without running the tool: XML save and load round trips, port reader
 * analysis, and hit testing and neighbour queries on drawing squares. It also covers colour name
 * lookup and the least common multiple used for the cyclic table.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Helpers;
using MelteVia.Src.Data;
using Xunit;

namespace MelteVia.Tests
{
    public class ModelTests
    {
        /// <summary>
        /// Flattens a model into one string per component, file, runnable, port, include, layer and
        /// drawing so that two models compare by value. Order matters, because Assert.Equal
        /// compares the sequences element by element.
        /// </summary>
        private static IEnumerable<string> Describe(MelteViaXml xml)
        {
            var drawings = xml.SoftwareLayers.Select(l => l.DrawingData).Concat(xml.SoftwareComponents.Select(c => c.DrawingData)).Where(d => d != null);
            return xml.SoftwareComponents.Select(c => $"{c.Name} {c.Caption} {c.Trusted} {c.SoftwareLayer} {c.InitRunnable?.Name} {c.Files?.Count}")
                .Concat(xml.SoftwareComponents.Where(c => c.Files != null).SelectMany(c => c.Files).Select(f => f.Name))
                .Concat(xml.CyclicRunnables.Select(r => $"{r.Name} {r.Priority} {r.MinStackSize} {r.CycleTime} {r.Offset}"))
                .Concat(xml.EventRunnables.Select(r => $"{r.Name} {r.Priority} {r.MinStackSize} {r.TriggerPort}"))
                .Concat(xml.ISRCat2Runnables.Select(r => $"ISR {r.IrqPriority}"))
                .Concat(xml.SenderPorts.Select(p => $"{p.Name} {p.Type} {p.PrimitiveType} {p.Parent.GetType().Name}"))
                .Concat(xml.ReceiverPorts.Select(p => $"{p.Name} {p.Parent.GetType().Name}"))
                .Concat(xml.RteCfgIncludes.Select(i => i.FilePath))
                .Concat(xml.SoftwareLayers.Select(l => l.Name))
                .Concat(drawings.Select(d => $"{d.DrawingColor} {string.Join(",", d.DrawingSquares.Select(s => $"{s.X}/{s.Y}"))}"))
                .ToList();
        }

        [Fact]
        public void SavedModelLoadsBackTheSame()
        {
            using (var runner = new MelteViaRunner())
            {
                var original = MelteViaXml.LoadFromFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MelteViaConfig.xml"));
                original.SaveToFile(runner.InFolder("Saved.xml"));

                var loaded = MelteViaXml.LoadFromFile(runner.InFolder("Saved.xml"));

                Assert.Equal(Describe(original), Describe(loaded));
                // Reads as sender port LampConfig of type LampConfig_t, not primitive, held by a
                // cyclic runnable.
                Assert.Contains("LampConfig LampConfig_t False CyclicRunnable", Describe(loaded));
                // A drawing is described by its colour and the X/Y grid cells of its squares, here
                // two cells side by side in row 0.
                Assert.Contains("DodgerBlue 0/0,1/0", Describe(loaded));
            }
        }

        [Fact]
        public void PortReadInAnIsrIsReadByAnotherTask()
        {
            using (var runner = new MelteViaRunner())
            {
                // Level is sent from the cyclic runnable and received only in an ISR of the same
                // component, and the model still flags the sender port as read by another task.
                var xml = MelteViaXml.LoadFromFile(runner.WriteInput(@"<MelteViaXml><SoftwareComponents><SoftwareComponent Name=""Alpha"" Trusted=""true"">
  <CyclicRunnable Name=""Alpha_10ms"" Priority=""HH"" CycleTime=""10""><SenderPort Name=""Level"" Type=""Level_t"" /></CyclicRunnable>
  <ISRCat2Runnable IrqPriority=""3""><ReceiverPort Name=""Level"" /></ISRCat2Runnable>
</SoftwareComponent></SoftwareComponents></MelteViaXml>"));

                Assert.True(xml.SenderPorts.Single().IsReadByOtherTask);
            }
        }

        [Fact]
        public void ComponentHitTestFindsTheSquareUnderThePoint()
        {
            var component = new SoftwareComponent();
            var first = new DrawingSquare { X = 0, Y = 0, Rectangle = new Rectangle(0, 0, 10, 10) };
            var second = new DrawingSquare { X = 1, Y = 0, Rectangle = new Rectangle(10, 0, 10, 10) };
            component.AddDrawingSquare(first);
            component.AddDrawingSquare(second);

            // Point (15,10) lies on the lower edge of the second square, which spans x 10 to 20,
            // and the test expects that to count as a hit. A point at x 21 is past the right edge
            // of both squares and yields false with hit set to null.
            Assert.True(component.HitTest(15, 10, out DrawingSquare hit));
            Assert.Same(second, hit);
            Assert.False(component.HitTest(21, 5, out hit));
            Assert.Null(hit);
            // A component or layer with no squares reports no hit.
            Assert.False(new SoftwareComponent().HitTest(0, 0, out hit));
            Assert.False(new SoftwareLayer().HitTest(0, 0, out hit));
        }

        [Fact]
        public void DrawingDataFindsNeighboursAndOuterSquares()
        {
            var data = new DrawingData();
            var center = new DrawingSquare { X = 2, Y = 2 };
            var left = new DrawingSquare { X = 1, Y = 2 };
            var above = new DrawingSquare { X = 2, Y = 1 };
            data.AddSquare(center);
            data.AddSquare(left);
            data.AddSquare(above);

            // Neighbours are grid cells one step away: left (1,2) is left of center (2,2) and
            // above (2,1) is above it, while nothing lies right of or below center.
            Assert.True(data.HasElementLeft(center));
            Assert.False(data.HasElementRight(center));
            Assert.True(data.HasElementRight(left));
            Assert.True(data.HasElementAbove(center));
            Assert.False(data.HasElementBelow(center));
            Assert.True(data.HasElementBelow(above));
            Assert.False(data.HasElementAbove(left));
            // The left square (X 1) is the leftmost and the above square (Y 1) the topmost, so
            // each extreme is a different square here.
            Assert.Same(left, data.GetLeftMostElement());
            Assert.Same(above, data.GetTopMostPoint());
        }

        [Fact]
        public void RemovingTheLastSquareLeavesNoList()
        {
            var data = new DrawingData();
            var square = new DrawingSquare();
            data.AddSquare(square);

            data.RemoveSquare(square);

            // Removing the last square sets the list to null rather than leaving it empty, and
            // both extreme queries then return null.
            Assert.Null(data.DrawingSquares);
            Assert.Null(data.GetLeftMostElement());
            Assert.Null(data.GetTopMostPoint());
        }

        [Fact]
        public void BrushComesFromAListedColorName()
        {
            Assert.Same(Brushes.LightSeaGreen, Colors.GetBrushFromColorString("LightSeaGreen"));
            // A name missing from the lookup throws NotImplementedException instead of falling
            // back to a default brush.
            Assert.Throws<NotImplementedException>(() => Colors.GetBrushFromColorString("Purple"));
        }

        [Fact]
        public void CyclicTableSizeIsTheLeastCommonMultipleOfTheCycleTimes()
        {
            Func<uint[], uint> lcm = cycleTimes => LeastCommonMultiple.CalculateLcm(cycleTimes.Select(c => new CyclicRunnable { CycleTime = c }).ToList());

            // An empty list yields 0 and one runnable yields its own cycle time. Cycle times 4, 6
            // and 10 give 60, the first time all three cycles line up.
            Assert.Equal(0u, lcm(new uint[0]));
            Assert.Equal(7u, lcm(new uint[] { 7 }));
            Assert.Equal(60u, lcm(new uint[] { 4, 6, 10 }));
        }
    }
}
