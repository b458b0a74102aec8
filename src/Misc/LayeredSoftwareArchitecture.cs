/*
 * Keeps a Visio drawing in step with the software components in the loaded XML. WriteFile starts
 * Visio through COM and opens the existing drawing, or creates one from a template in the working
 * directory. On the page with the fixed name, it adds a rectangle for each component that lacks
 * one and deletes generated rectangles whose component is gone. Generated shapes are recognised
 * only by the Generated_ name prefix. Failures become ERROR_WRITING_LAYERED_SOFWARE entries, and
 * Visio is told to quit on success and on failure.
 */
using Microsoft.Office.Interop.Visio;
using MelteVia.Src.Data;
using MelteVia.Src.Exceptions;
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace MelteVia
{
    public class LayeredSoftwareArchitecture : OutputFileBase
    {
        /// <summary>
        /// Only a page with exactly this name is synchronised; if no page matches, the document is
        /// saved without changes.
        /// </summary>
        readonly string VisioPageName = "Layered Software Architecture";

        public LayeredSoftwareArchitecture(string filePath, DateTime lastWriteTimeInputfile) :
              base(filePath, lastWriteTimeInputfile)
        {
        }

        public override bool WriteFile(MelteViaXml xml)
        {
            bool rC = false;
            Application visioApp = null;
            try
            {
                // Creates the target folder first, so that SaveAs has a destination when a new
                // drawing is created.
                Directory.CreateDirectory(Path.GetDirectoryName(FullFilePath));
                // Starts Visio by its COM class id. If that class is not registered, the resulting
                // exception is caught below and recorded as an error.
                visioApp = Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("00021A20-0000-0000-C000-000000000046"))) as Application;
                string templateFilePath = string.Format("{0}/LayeredSoftwareArchitectureTemplate.vstx", Directory.GetCurrentDirectory());
                Document document = null;
                // A missing drawing is created by opening the template and saving it under the
                // target path, so all later edits go to the copy and not to the template.
                if (!System.IO.File.Exists(FilePath))
                {
                    document = visioApp.Documents.Open(templateFilePath);
                    document.SaveAs(FullFilePath);
                }
                else
                {
                    document = visioApp.Documents.Open(FullFilePath);
                }
                foreach (Page page in document.Pages)
                {
                    if (page.Name == VisioPageName)
                    {
                        // Add missing SWCs
                        foreach (MelteVia.Src.Data.SoftwareComponent swc in xml.SoftwareComponents)
                        {
                            bool exists = false;
                            // For example, a component named Engine maps to the shape name
                            // Generated_Engine.
                            string shapeName = string.Format("{0}{1}", "Generated_", swc.Name);
                            foreach (Shape shape in page.Shapes)
                            {
                                if (shapeName == shape.Name)
                                {
                                    exists = true;
                                    break;
                                }
                            }
                            if (exists == false)
                            {
                                // New shapes are 1x1 rectangles at the page origin, and text and
                                // name are set afterwards; the user arranges them.
                                Shape shape = page.DrawRectangle(0, 0, 1, 1);
                                shape.Text = swc.Name;
                                shape.Name = shapeName;
                            }
                        }
                        // Remove old SWCs
                        foreach (Shape shape in page.Shapes.Cast<Shape>().ToList())
                        {
                            // An index of 0 means the name starts with the prefix. Shapes without
                            // the prefix are never removed, whatever their names.
                            if (shape.Name.IndexOf("Generated_") == 0)
                            {
                                string swcName = shape.Name.Substring("Generated_".Length);
                                bool exists = false;
                                foreach (MelteVia.Src.Data.SoftwareComponent swc in xml.SoftwareComponents)
                                {
                                    if (swc.Name == swcName)
                                    {
                                        exists = true;
                                        break;
                                    }
                                }
                                if (exists == false)
                                {
                                    shape.Delete();
                                }
                            }
                        }

                        // Stops after the first page with the matching name.
                        break;
                    }
                }
                document.Save();
                document.Close();
                rC = true;
            }
            catch (Exception e)
            {
                // The error is recorded rather than rethrown, so the caller gets false and
                // ErrorHandler reports the message later.
                ErrorHandler.AddError(ErrorNumber.ERROR_WRITING_LAYERED_SOFWARE, FullFilePath, e.Message);
            }
            finally
            {
                // Quit runs whether the update succeeded or failed, so the Visio instance started
                // above does not outlive this call.
                if (visioApp != null) { visioApp.Quit(); }
            }
            return rC;
        }
    }
}
