// Compile stand-in for Visio's interop assembly (Microsoft.Office.Interop.Visio).
// Visio is a host program that can't be had here: these plain interfaces hold only the
// members that LayeredSoftwareArchitecture calls, with no logic. The real drawing update
// needs Windows with Visio installed; elsewhere the COM activation is refused.
using System.Collections;

namespace Microsoft.Office.Interop.Visio
{
    public interface Application
    {
        Documents Documents { get; }
        void Quit();
    }

    public interface Documents
    {
        Document Open(string fileName);
    }

    public interface Document
    {
        Pages Pages { get; }
        void SaveAs(string fileName);
        void Save();
        void Close();
    }

    public interface Pages : IEnumerable
    {
    }

    public interface Page
    {
        string Name { get; }
        Shapes Shapes { get; }
        Shape DrawRectangle(double x1, double y1, double x2, double y2);
    }

    public interface Shapes : IEnumerable
    {
    }

    public interface Shape
    {
        string Name { get; set; }
        string Text { get; set; }
        void Delete();
    }
}
