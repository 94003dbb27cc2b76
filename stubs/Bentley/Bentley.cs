// Stands in for the CAD host's managed API: only the members that the add-in calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Bentley.MstnPlatformNET
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddInAttribute : Attribute
    {
        public string MdlTaskID { get; set; }
    }

    public abstract class AddIn
    {
        protected AddIn(IntPtr mdlDesc)
        {
        }

        protected abstract int Run(string[] commandLine);
    }
}

namespace Bentley.MstnPlatformNET.InteropServices
{
    public static class Utilities
    {
        public static Bentley.Interop.MicroStationDGN.Application ComApp { get; } =
            new Bentley.Interop.MicroStationDGN.Application();
    }
}

namespace Bentley.Interop.MicroStationDGN
{
    public enum MsdDrawingMode
    {
        msdDrawingModeNormal
    }

    public class Application
    {
        public ModelReference ActiveModelReference { get; } = new ModelReference();

        /// <summary>
        /// Reads the native descriptor at that address (see HostNative.c); 0 gives an invalid element.
        /// </summary>
        public Element MdlCreateElementFromElementDescrP(long descr)
        {
            if (descr == 0)
                return new Element();
            var p = (IntPtr)descr;
            if (Marshal.ReadInt32(p) == 2)
                return new CellElement();
            var points = new double[Marshal.ReadInt32(p, 4) * 3];
            var faces = new int[Marshal.ReadInt32(p, 8) * 3];
            Marshal.Copy(p + 16, points, 0, points.Length);
            Marshal.Copy(p + 16 + points.Length * 8, faces, 0, faces.Length);
            return new Element { IsValid = true, Points = points.Chunk(3).ToArray(), Faces = faces.Chunk(3).ToArray() };
        }
    }

    public class ModelReference
    {
        public List<Element> Elements { get; } = new List<Element>();

        public void AddElement(Element element)
        {
            Elements.Add(element);
        }
    }

    /// <summary>
    /// A mesh with its points (x y z) and 1-based faces, a cell, or an invalid element.
    /// </summary>
    public class Element
    {
        public bool IsValid { get; internal set; }
        public double[][] Points { get; internal set; }
        public int[][] Faces { get; internal set; }

        public CellElement AsCellElement()
        {
            return this as CellElement ?? new CellElement { IsValid = false };
        }
    }

    public class CellElement : Element
    {
        public CellElement()
        {
            IsValid = true;
        }

        public List<Element> Elements { get; } = new List<Element>();

        public void AppendToCellOfCurrentElement(Element element)
        {
            Elements.Add(element);
        }

        /// <summary>
        /// There is no screen to draw on here.
        /// </summary>
        public void Redraw(MsdDrawingMode mode)
        {
        }
    }
}
