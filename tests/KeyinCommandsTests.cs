using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Bentley.Interop.MicroStationDGN;
using Bentley.MstnPlatformNET.InteropServices;
using TestProject;
using Xunit;

// One class: the tests share the active model, so they do not run in parallel.
public class KeyinCommandsTests
{
    /// <summary>
    /// The model is never cleared, so it keeps growing across tests.
    /// </summary>
    static readonly List<Element> Model = Utilities.ComApp.ActiveModelReference.Elements;

    static List<Element> Added(System.Action keyin)
    {
        var before = Model.Count;
        keyin();
        return Model.Skip(before).ToList();
    }

    static void AssertMesh(PolyfaceMesh pfm, Element element)
    {
        Assert.Equal(pfm.Points.Select(p => new[] { p.X, p.Y, p.Z }), element.Points);
        Assert.Equal(pfm.Triangles.Select(t => new[] { t.Index1 + 1, t.Index2 + 1, t.Index3 + 1 }), element.Faces);
    }

    [Fact]
    public void DrawWithNoCellsAddsTheThreeMeshes()
    {
        var added = Added(() => KeyinCommands.DrawWithNoCells(""));

        Assert.Equal(3, added.Count);
        Assert.Equal(new[] { 1, 2, 3 }, added[0].Faces[0]);
        AssertMesh(KeyinCommands.GetPFM1(), added[0]);
        AssertMesh(KeyinCommands.GetPFM2(), added[1]);
        AssertMesh(KeyinCommands.GetPFM3(), added[2]);
    }

    [Fact]
    public void DrawCellAddsOneCellHoldingItsMesh()
    {
        var cases = new (System.Action<string> Keyin, PolyfaceMesh Mesh)[]
        {
            (KeyinCommands.DrawCell1, KeyinCommands.GetPFM1()),
            (KeyinCommands.DrawCell2, KeyinCommands.GetPFM2()),
            (KeyinCommands.DrawCell3, KeyinCommands.GetPFM3())
        };
        foreach (var (keyin, mesh) in cases)
        {
            // Each DrawCell key-in must append exactly one element, a cell, and that cell must
            // hold exactly one mesh.
            var cell = Assert.IsType<CellElement>(Assert.Single(Added(() => keyin(""))));
            AssertMesh(mesh, Assert.Single(cell.Elements));
        }
    }

    [Fact]
    public void RefusedMeshAddsNothing()
    {
        var pfm = new PolyfaceMesh(KeyinCommands.GetPFM2().Points, new List<Triangle> { new Triangle(0, 1, 3) });

        // Both calls must return true yet append nothing; DrawInCell must not leave an empty cell
        // behind either.
        Assert.Empty(Added(() => Assert.True(KeyinCommands.Draw(pfm))));
        Assert.Empty(Added(() => Assert.True(KeyinCommands.DrawInCell(pfm))));
    }

    [Fact]
    public void EachKeyinOfTheTableRunsItsHandler()
    {
        var assembly = typeof(KeyinCommands).Assembly;
        var table = assembly.GetManifestResourceNames().Single(n => n.EndsWith("commands.xml"));
        var handlers = XDocument.Load(assembly.GetManifestResourceStream(table)).Descendants("KeyinHandler").ToList();

        // Adding or removing a handler in the table means changing this count.
        Assert.Equal(4, handlers.Count);
        foreach (var function in handlers.Select(h => (string)h.Attribute("Function")))
        {
            // Splitting at the last dot turns "A.B.Method" into type "A.B" and method "Method".
            var dot = function.LastIndexOf('.');
            var handler = assembly.GetType(function.Substring(0, dot)).GetMethod(function.Substring(dot + 1));
            Assert.NotEmpty(Added(() => handler.Invoke(null, new object[] { "" })));
        }
    }
}
