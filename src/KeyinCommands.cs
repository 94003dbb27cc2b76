/*
 * Builds three fixed triangle meshes from hard-coded coordinates and adds them to the active
 * model, either as standalone mesh elements or each wrapped in a new cell. The public entry points
 * ignore their string argument: one draws all three meshes directly, and each of the others draws
 * one mesh inside a cell. Both drawing paths flatten each Triangle's zero-based corners into a
 * one-based index list. They then obtain a low-level element descriptor through a pointer output,
 * wrap it as a COM element and add it to the active model reference.
 */
using System;
using System.Collections.Generic;
using Bentley.MstnPlatformNET.InteropServices;

namespace TestProject
{
    public class KeyinCommands
    {
        public static void DrawWithNoCells(string unparsed)
        {
            // Each mesh is drawn on its own, and the bool results are discarded, so a failure in
            // one mesh does not stop the next from being drawn.
            Draw(GetPFM1());
            Draw(GetPFM2());
            Draw(GetPFM3());
        }

        public static void DrawCell1(string unparsed)
        {
            DrawInCell(GetPFM1());
        }

        public static void DrawCell2(string unparsed)
        {
            DrawInCell(GetPFM2());
        }

        public static void DrawCell3(string unparsed)
        {
            DrawInCell(GetPFM3());
        }

        internal static PolyfaceMesh GetPFM1()
        {
            // Indices in the triangles below must stay within 0..7; point 1 is used only by the
            // first triangle and point 7 only by the last.
            var points = new List<ManagedPoint3D>
            {
                new ManagedPoint3D(1230.6526425559304,1141.8741683269436,189.9851454788742), 
                new ManagedPoint3D(1230.22289627051807,1141.4094854474811,189.90395489169498),
                new ManagedPoint3D(1230.406455185558,1142.0696663918073,190.04974385361575),
                new ManagedPoint3D(1230.717502826609,1141.9443014700985,189.99739932198835),
                new ManagedPoint3D(1230.8820703938025,1143.2397835168699,190.29742987761993),
                new ManagedPoint3D(1230.9163245563362,1142.1592865796812,190.03496207271424),
                new ManagedPoint3D(1230.6854322838838,1141.9920986535422,190.0111882489661),
                new ManagedPoint3D(1230.0034141021332,1141.881184886411,190.03311835203642)
            };

            var triangles = new List<Triangle>
            {
                new Triangle(0, 1, 2),
                new Triangle(3, 4, 5),
                new Triangle(6, 4, 3),
                new Triangle(0, 4, 6),
                new Triangle(2, 4, 0),
                new Triangle(4, 2, 7)
            };

            return new PolyfaceMesh(points, triangles);
        }

        /// <summary>
        /// A single triangle over all three points.
        /// </summary>
        internal static PolyfaceMesh GetPFM2()
        {
            var points = new List<ManagedPoint3D>
            {
                new ManagedPoint3D(1230.93337897469514,1141.62262596559855,189.90459971013883), 
                new ManagedPoint3D(1230.71750283,1141.9443014733854,189.99739932253986),
                new ManagedPoint3D(1230.9163245597254,1142.1592865862824,190.03496207406046)
            };

            var triangles = new List<Triangle>
            {
                new Triangle(0, 1, 2),
            };

            return new PolyfaceMesh(points, triangles);
        }

        /// <summary>
        /// The two triangles share the edge between points 0 and 1, listed in opposite order in
        /// each.
        /// </summary>
        internal static PolyfaceMesh GetPFM3()
        {
            var points = new List<ManagedPoint3D>
            {
                new ManagedPoint3D(1230.2458819760844,1140.4112281580757,189.66208171989095), 
                new ManagedPoint3D(1230.22289627390694,1141.4094854540752,189.9039548930406),
                new ManagedPoint3D(1230.6526425626215,1141.8741683368366,189.98514548077912),
                new ManagedPoint3D(1229.9669046699125,1140.48879589635,189.7006373393014)
            };

            var triangles = new List<Triangle>
            {
                new Triangle(0, 1, 2),
                new Triangle(1, 0, 3)
             };

            return new PolyfaceMesh(points, triangles);
        }

        /// <summary>
        /// Returns false if any step throws, including an invalid wrapped element; otherwise
        /// returns true.
        /// </summary>
        internal static unsafe bool Draw(PolyfaceMesh pfm)
        {
            try
            {
                // Receives the descriptor handle written through its address; the address-of
                // operator needs the unsafe context declared on the method.
                long tempElm = 0;
                var points = new List<ManagedPoint3D>(pfm.Points);
                // Capacity is exactly three entries per triangle.
                var indexArray = new List<int>(pfm.Triangles.Count * 3);

                foreach (var tri in pfm.Triangles)
                {
                    // Corners are shifted to one-based numbering, so Triangle(0, 1, 2) is written
                    // as 1, 2, 3.
                    indexArray.Add(tri.Index1 + 1);
                    indexArray.Add(tri.Index2 + 1);
                    indexArray.Add(tri.Index3 + 1);
                }

                // The last argument is the face count, which matches indexArray holding three
                // entries per face.
                var success = LowLevel.MeshFunctions.msedCreatePolyFaceMesh(&tempElm, indexArray, points,
                    pfm.Triangles.Count);
                if (success)
                {
                    var app = Utilities.ComApp;
                    var dgnElem = app.MdlCreateElementFromElementDescrP(tempElm);
                    // The thrown exception is caught below and becomes a false return.
                    if (!dgnElem.IsValid)
                        throw new Exception("elm is not valid");

                    app.ActiveModelReference.AddElement(dgnElem);
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same index conversion and mesh creation as Draw, but the mesh is placed inside a freshly
        /// created empty cell, and only the cell is added to the model.
        /// </summary>
        internal static unsafe bool DrawInCell(PolyfaceMesh pfm)
        {
            try
            {
                var app = Utilities.ComApp;
                long tempElm = 0;
                var points = new List<ManagedPoint3D>(pfm.Points);
                var indexArray = new List<int>(pfm.Triangles.Count * 3);

                foreach (var tri in pfm.Triangles)
                {
                    indexArray.Add(tri.Index1 + 1);
                    indexArray.Add(tri.Index2 + 1);
                    indexArray.Add(tri.Index3 + 1);
                }

                long cell = 0;
                // The empty cell header is created and validated before the mesh, so an invalid
                // cell throws before any mesh descriptor is made.
                LowLevel.MeshFunctions.msedCellCreateEmptyHeader(&cell);
                var dgnCell = app.MdlCreateElementFromElementDescrP(cell);
                var cellElem = dgnCell.AsCellElement();
                if (!cellElem.IsValid)
                    throw new Exception("Cell is not valid");

                var success = LowLevel.MeshFunctions.msedCreatePolyFaceMesh(&tempElm, indexArray, points,
                    pfm.Triangles.Count);
                if (success)
                {
                    var dgnElem = app.MdlCreateElementFromElementDescrP(tempElm);
                    if (!dgnElem.IsValid)
                        throw new Exception("elm is not valid");

                    // The mesh is appended before the cell is added, so the cell stored in the
                    // model contains it; the redraw then displays it in normal mode.
                    cellElem.AppendToCellOfCurrentElement(dgnElem);
                    app.ActiveModelReference.AddElement((Bentley.Interop.MicroStationDGN.Element)cellElem);
                    cellElem.Redraw(Bentley.Interop.MicroStationDGN.MsdDrawingMode.msdDrawingModeNormal);
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Three read-only zero-based indices into a mesh's point list; nothing here checks them
    /// against the list length.
    /// </summary>
    struct Triangle
    {
        public Triangle(int index1, int index2, int index3)
        {
            Index1 = index1;
            Index2 = index2;
            Index3 = index3;
        }

        public int Index1 { get; }
        public int Index2 { get; }
        public int Index3 { get; }
    }

    /// <summary>
    /// Keeps the given lists by reference; Draw and DrawInCell copy Points into a new list before
    /// passing it on.
    /// </summary>
    class PolyfaceMesh
    {
        public PolyfaceMesh(List<ManagedPoint3D> points, List<Triangle> triangles)
        {
            Points = points;
            Triangles = triangles;
        }

        public List<ManagedPoint3D> Points { get; }
        public List<Triangle> Triangles { get; }
    }
}
